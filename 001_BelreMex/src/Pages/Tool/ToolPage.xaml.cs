/*
 * Serves a tools screen whose buttons open full-screen modal pages, either a buzzer sound player
 * or a light player for one of several flash modes. Each click handler first asks
 * App.Processing.RunPossible and does nothing when it returns false. The handler then picks an
 * icon, colors and a translated label, and pushes the page without animation.
 */
namespace BelreMex.Pages.Tool
{
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using BelreMex.Pages.Components;
    using BelreMex.Services;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToolPage : BaseContentPage
    {
        /// <summary>
        /// Resolved from DependencyService once, when the page instance is created.
        /// </summary>
        IFile FileService = DependencyService.Get<IFile>();

        public ToolPage()
        {
            InitializeComponent();
        }

        protected override async Task<bool> LoadingAsync()
        {
            // No data to load, so this reports success at once.
            return true;
        }

        void Handle_Clicked_Buzzer(object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            // Wire these handlers only to CornerRoundButton; any other sender gives null here and
            // fails on button.Text.
            var button = sender as CornerRoundButton;
            string fileName, label, iconName;
            Color circleColor = Color.White;
            fileName = "buzzer.mp3";
            label = Localization.Translate.Get("OnToolBuzzerPlay");
            iconName = "ic_tool_whistle";
            Color backgroundColor = Color.FromHex("#FFEE26");
            bool isSendMail = true;
            // The button's own text becomes the page title, while the translated label is passed
            // separately.
            var page = new SoundPlayPage(fileName, button.Text, label, iconName, circleColor, backgroundColor, isSendMail);
            // The push is not awaited, so the handler returns before the modal page appears.
            Application.Current.MainPage.Navigation.PushModalAsync(page, false);
        }

        void Handle_Clicked_Light(object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            var button = sender as CornerRoundButton;
            var flashTypeId = button.ClassId;
            // ClassId set in XAML selects the mode, matched case-insensitively; a ClassId that
            // names no FlashType member makes Enum.Parse throw.
            var mode = (FlashType)Enum.Parse(typeof(FlashType), flashTypeId, true);
            // The translation key ends in the mode's integer value, so each mode needs its own
            // numbered key.
            var label = Localization.Translate.Get($"OnToolLightPlay{(int)mode}");
            string iconName;
            Color imageColor, circleColor;
            Color backgroundColor = Color.White;
            switch (mode)
            {
                case FlashType.Torch:
                    iconName = "ic_tool_flashlight";
                    imageColor = Color.Black;
                    circleColor = Color.FromHex("#FFEE26");
                    break;
                case FlashType.FlashLight:
                    iconName = "ic_tool_flash";
                    imageColor = Color.Black;
                    circleColor = Color.FromHex("#FFEE26");
                    break;
                case FlashType.SosFlash:
                    iconName = "ic_tool_alarm";
                    imageColor = Color.White;
                    circleColor = Color.FromHex("#E74424");
                    break;
                // Any FlashType value not handled above opens no page.
                default:
                    return;
            }
            var page = new TorchPlayPage(mode, button.Text, label, iconName, imageColor, circleColor, backgroundColor);
            Application.Current.MainPage.Navigation.PushModalAsync(page, false);
        }

        void Handle_Clicked_Setting(object sender, EventArgs e)
        {
        }
    }
}
