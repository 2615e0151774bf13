/*
 * Wraps a clickable view whose Icon, Text and FontSize properties read and write the IconImage and
 * TitleText elements that InitializeComponent creates.
 */
using FFImageLoading.Forms;

using BelreMex.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Puzzle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuzzleButton : ClickableView
    {
        public ImageSource Icon
        {
            set => IconImage.Source = value;
            get => IconImage.Source;
        }

        public string Text
        {
            set => TitleText.Text = value;
            get => TitleText.Text;
        }

        public double FontSize
        {
            set => TitleText.FontSize = value;
            get => TitleText.FontSize;
        }

        /// <summary>
        /// Parts and Tag are plain stored values that this control never reads itself.
        /// </summary>
        public int Parts { get; set; }

        public object Tag { set; get; }

        public PuzzleButton()
        {
            // Must run first, because the forwarding properties use IconImage and TitleText.
            InitializeComponent();
        }
    }
}
