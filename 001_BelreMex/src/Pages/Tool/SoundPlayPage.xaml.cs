/*
 * Shows a modal page that plays a sound file through a platform ISound service, with a title,
 * message, image and circle colors taken from constructor arguments. Playback starts in
 * OnAppearing and stops on disappearing, on app sleep or on the close button. Resuming the app
 * closes the modal. Light buttons open a TorchPlayPage set up for their flash type.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using BelreMex.Converter;
using BelreMex.Services;

namespace BelreMex.Pages.Tool
{
    public partial class SoundPlayPage : BaseContentPage
    {
        /// <summary>
        /// Set from the constructor; when true, OnAppearing calls SendMail right after starting
        /// playback.
        /// </summary>
        private bool IsSendMail;


        private ISound Sound;

        private string SoundFile { get; set; }

        public SoundPlayPage()
        {
            InitializeComponent();
            AutoReload = false;
            NavigationPage.SetHasNavigationBar(this, true);
        }

        private void App_Sleep(object sender, EventArgs e)
        {
            // Stops the sound so it does not keep playing while the app is in the background.
            Sound.Stop();
        }

        private void App_Resume(object sender, EventArgs e)
        {
            // Closes this modal without animation on resume, so the user comes back to the page
            // beneath rather than a silent player.
            Navigation.PopModalAsync(false);
        }

        public SoundPlayPage(
            string soundFile,
            string title,
            string message,
            string image,
            Color circleColor,
            Color backgroundColor,
            bool isSendMail = false
            )
        {
            InitializeComponent();
            Sound = DependencyService.Get<ISound>();
            // Initialize runs once here, before Play is first called in OnAppearing.
            Sound.Initialize();
            SoundFile = soundFile;
            Title = title;
            TitleLabel.Text = message;
            Power.Source = ImageResourceConverter.Convert(image, null, null);
            BackgroundColor = backgroundColor;
            Circle.FillColor = circleColor;
            Circle.StrokeColor = circleColor;
            IsSendMail = isSendMail;
        }

        protected override void OnAppearing()
        {
            // Only the parameterized constructor assigns Sound, so after the parameterless one
            // this skips playback and mail.
            if (Sound != null)
            {
                Sound.Play(SoundFile);

                if (IsSendMail)
                {
                    SendMail();
                }
            }

            // Removing the handlers before adding them keeps a single subscription per event when
            // the page appears more than once.
            App.Sleep -= App_Sleep;
            App.Resume -= App_Resume;
            App.Sleep += App_Sleep;
            App.Resume += App_Resume;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Sound.Stop();

            App.Sleep -= App_Sleep;
            App.Resume -= App_Resume;
        }

        private void Handle_Clicked(object sender, System.EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            Sound.Stop();
            Navigation.PopModalAsync(false);
        }

        void CenterMove(object sender, System.EventArgs e)
        {
            var element = sender as View;
            if (element != null)
            {
                // Shifts the element left by half its width, so a view 80 wide gets TranslationX
                // -40 and centers on its laid-out left edge.
                element.TranslationX = -(element.Width / 2);
            }
        }

        private void Handle_Clicked_Light(object sender, System.EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            var button = sender as Components.CornerRoundButton;
            // The button's ClassId is parsed case-insensitively; a ClassId matching no FlashType
            // name makes Enum.Parse throw.
            FlashType type = (FlashType)System.Enum.Parse(typeof(FlashType), button.ClassId, true);

            string message = "";
            string image;
            Color imageColor;
            Color circleColor = Color.White;
            switch (type)
            {
                case FlashType.Torch:
                    message = Localization.Translate.Get("TourchPlay");
                    image = "ic_tool_flashlight";
                    imageColor = Color.Black;
                    circleColor = Color.FromHex("#FFEE26");
                    break;
                case FlashType.FlashLight:
                    message = Localization.Translate.Get("FlashlightPlay");
                    image = "ic_tool_flash";
                    imageColor = Color.Black;
                    circleColor = Color.FromHex("#FFEE26");
                    break;
                case FlashType.SosFlash:
                    message = Localization.Translate.Get("SosPlay");
                    image = "ic_tool_alarm";
                    imageColor = Color.White;
                    circleColor = Color.FromHex("#E74424");
                    break;
                // Any other FlashType value returns without opening a page.
                default: return;
            }

            var page = new TorchPlayPage(type, button.Text, message, image, imageColor, circleColor, Color.White);
            // Pushed through the application's main page navigation rather than this page's.
            Application.Current.MainPage.Navigation.PushModalAsync(page, false);
        }

        private async void SendMail()
        {

        }

        protected override async Task<bool> LoadingAsync()
        {
            // Reports loading as finished at once.
            return true;
        }
    }
}
