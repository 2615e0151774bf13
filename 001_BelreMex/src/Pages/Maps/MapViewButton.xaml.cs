/*
 * Round map button that shows Title in TitleLabel. It keeps the Image name in a field and converts
 * it through ImageResourceConverter for IconImage.
 */
using BelreMex.Converter;
using BelreMex.Views;
using Xamarin.Forms;

namespace BelreMex.Pages.Maps
{
    /// <summary>
    /// 地図の上に置く丸いボタン (アイコンと文字)
    /// </summary>
    public partial class MapViewButton : ClickableStackLayout
    {
        private string imageName;

        public MapViewButton()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return TitleLabel.Text; }
            set { TitleLabel.Text = value; }
        }

        /// <summary>アイコンの画像名</summary>
        public string Image
        {
            get { return imageName; }
            set
            {
                imageName = value;
                // The name is kept in its own field because the getter returns the name, not the
                // converted source.
                IconImage.Source = ImageResourceConverter.Convert(value, null, null);
            }
        }
    }
}
