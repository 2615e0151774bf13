/*
 * A tappable grid for the home screen whose icon comes from the binding context's text, while its
 * caption and icon margin pass straight through to the XAML-defined label and image.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelreMex.Common;
using BelreMex.Views;

namespace BelreMex.Pages.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeButton : ClickableGrid
    {
        public HomeButton()
        {
            InitializeComponent();
            // This runs after InitializeComponent, which creates TextLabel; only English shrinks
            // the caption to 11, and other languages keep the XAML size.
            if (App.User.Lang == "en")
            {
                TextLabel.FontSize = 11;
            }
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                // A null context keeps the previous icon; otherwise the context's string form
                // converts implicitly to an image source.
                Icon.Source = BindingContext.ToString();
            }
        }

        public Thickness IconMargin
        {
            get { return Icon.Margin; }
            set { Icon.Margin = value; }
        }

        public string Title
        {
            get { return TextLabel.Text; }
            set { TextLabel.Text = value; }
        }

        private HomeTriggerType _TriggerType;
        public HomeTriggerType TriggerType
        {
            get { return _TriggerType; }
            set { _TriggerType = value; }
        }

        private string _TriggerParam;
        public string TriggerParam
        {
            get { return _TriggerParam; }
            set { _TriggerParam = value; }
        }
    }
}
