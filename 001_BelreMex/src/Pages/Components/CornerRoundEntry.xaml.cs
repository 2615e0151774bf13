/*
 * Wraps an inner Entry named Input and passes its Text, Placeholder, font attributes and MaxLength
 * straight through. These are plain properties with no bindable backing, so XAML can set them but
 * bindings cannot target them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Components
{
    /// <summary>
    /// 角丸の入力欄
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CornerRoundEntry : ContentView
    {
        public CornerRoundEntry()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => Input.Text;
            set => Input.Text = value;
        }

        public string TextPlaceholder
        {
            get => Input.Placeholder;
            set => Input.Placeholder = value;
        }

        public FontAttributes TextFontAttributes
        {
            get => Input.FontAttributes;
            set => Input.FontAttributes = value;
        }

        public int MaxLength
        {
            get => Input.MaxLength;
            set => Input.MaxLength = value;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // The StyleId is copied down after the base handler runs, so setting the wrapper's
            // StyleId also updates Input.
            base.OnPropertyChanged(propertyName);
            // 入力欄は部品の名前 (x:Name) で呼ぶ
            if (propertyName == nameof(StyleId)) Input.StyleId = StyleId;
        }
    }
}
