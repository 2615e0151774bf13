/*
 * Turns the device into a light in one of five modes chosen at construction: a steady torch, a
 * white full-brightness screen, a blinking torch, a screen flipping between white and red, or a
 * torch flashing an SOS-like rhythm. The light starts when the page appears or the app resumes,
 * and stops when the page disappears or the app sleeps. The resume and sleep handlers are removed
 * once another modal page is on top or the close button is pressed. Timed modes run through the
 * nested timer class, and StopLight restores the brightness read at construction and turns the
 * torch off.
 */
using System;
using System.Collections.Generic;
using BelreMex.Services;
using BelreMex.Setting;
using Xamarin.Forms;

namespace BelreMex.Pages.Tool
{
    public partial class TorchPlayPage : BaseContentPage
    {
        /// <summary>
        /// Wraps Device.StartTimer so the timer can be stopped. Stop only clears a flag, so the
        /// pending platform tick still fires once, skips the callback and returns false. The
        /// pending flag keeps Start from scheduling a second platform timer while one is still
        /// waiting.
        /// </summary>
        public class FlashLightTimer
        {
            private readonly TimeSpan _timespan;
            private readonly Action _callback;
            private readonly bool _repeat;
            private bool _running;
            private bool _timerCallbackPending;

            public FlashLightTimer(TimeSpan timespan, Action callback, bool repeat)
            {
                _timespan = timespan;
                _callback = callback;
                _repeat = repeat;
            }

            public void Start()
            {
                _running = true;
                ScheduleTimerIfNeeded();
            }

            public void Stop()
            {
                _running = false;
            }

            private void ScheduleTimerIfNeeded()
            {
                if (!_timerCallbackPending)
                {
                    _timerCallbackPending = true;
                    Device.StartTimer(_timespan, TimerCallback);
                }
            }

            private bool TimerCallback()
            {
                if (_running)
                {
                    _callback();
                }

                // A one-shot timer (repeat false) ends after its first tick and clears the pending
                // flag, so a later Start can schedule again.
                bool keepTicking = _repeat && _running;
                _timerCallbackPending = keepTicking;
                return keepTicking;
            }
        }

        FlashType FlashLightType;
        float DefaultBrightness;

        FlashLightTimer Timer;

        List<int> SosTimeArray;
        int SosIndex = 0;

        public TorchPlayPage()
        {
            InitializeComponent();
            AutoReload = false;
            NavigationPage.SetHasNavigationBar(this, false);
        }
        public TorchPlayPage(FlashType flashType, String title, String message, String image, Color imageColor,Color circleColor, Color backgroundColor) : this()
        {
            Title = title;
            TitleLabel.Text = message;
            Power.Source = Converter.ImageResourceConverter.Convert(image, null, null);
            Power.ImageColor = imageColor;
            BackgroundColor = backgroundColor;
            Circle.FillColor = circleColor;
            Circle.StrokeColor = circleColor;
            // Brightness is read once here so StopLight can put it back after the Screen and Sos
            // modes raise it to maximum.
            DefaultBrightness = DependencyService.Get<IFlashLight>().GetBrightness();
            FlashLightType = flashType;

            App.Resume += StartLight;
            App.Sleep += StopLight;
        }


        protected override async System.Threading.Tasks.Task<bool> LoadingAsync()
        {
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            StartLight(null, null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            StopLight(null, null);
        }

        private void CenterMove(object sender, EventArgs e)
        {
            var view = sender as View;
            // Shifts the view left by half its width, for example width 100 gives TranslationX
            // -50.
            if (view != null) view.TranslationX = -(view.Width / 2);
        }

        void StartLight(object sender, EventArgs e)
        {
            // 強制終了以外でActivePageが変わっている場合はイベントを解除
            Page activePage = GetModalActivePage();
            // An empty modal stack gives null and counts as not active, so the handlers are
            // removed as well.
            if (activePage != null && activePage.Equals(this))
            {
                switch (FlashLightType)
                {
                    case FlashType.Torch: OnTorch(); break;
                    case FlashType.Screen: OnScreen(); break;
                    case FlashType.FlashLight: OnFlashLight(); break;
                    case FlashType.Sos: OnSos(); break;
                    case FlashType.SosFlash: OnSosFlash(); break;
                }
            }
            else
            {
                App.Resume -= StartLight;
                App.Sleep -= StopLight;
            }
        }

        // ModalStackから最後に追加したページを返す
        private Page GetModalActivePage() {
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0) {
                int index = Application.Current.MainPage.Navigation.ModalStack.Count - 1;
                return Application.Current.MainPage.Navigation.ModalStack[index];
            }
            else return null;
        }

        void StopLight(object sender, EventArgs e)
        {
            // Torch and Screen modes never assign Timer, so it can be null here.
            if (Timer != null) { Timer.Stop(); }
            DependencyService.Get<IFlashLight>().SetBrightness(DefaultBrightness);
            DependencyService.Get<IFlashLight>().TorchModeOff();
        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            // 実行可能かチェック
            if (!App.Processing.RunPossible()) return;

            // Removing the handlers before popping stops Resume and Sleep from driving the light
            // after the page is closed. OnDisappearing then turns the light off.
            App.Resume -= StartLight;
            App.Sleep -= StopLight;
            Navigation.PopModalAsync(false);
        }

        void OnTorch()
        {
            DependencyService.Get<IFlashLight>().TorchModeOn();
        }

        void OnScreen()
        {
            BackgroundColor = Color.White;
            DependencyService.Get<IFlashLight>().SetMaxBrightness();
        }

        void HandleFlashLight()
        {
            DependencyService.Get<IFlashLight>().TorchToggle();
        }
        void OnFlashLight()
        {
            // Toggling every 200 ms keeps the torch on for 200 ms and off for 200 ms.
            Timer = new FlashLightTimer(TimeSpan.FromMilliseconds(200), HandleFlashLight, true);
            Timer.Start();
        }

        void HandleSos()
        {
            // Each 200 ms tick flips the screen between white and red.
            if(BackgroundColor == Color.White)
            {
                BackgroundColor = Color.Red;
            } else
            {
                BackgroundColor = Color.White;
            }
        }
        void OnSos()
        {
            BackgroundColor = Color.White;
            DependencyService.Get<IFlashLight>().SetMaxBrightness();
            Timer = new FlashLightTimer(TimeSpan.FromMilliseconds(200), HandleSos, true);
            Timer.Start();
        }

        void HandleSosFlash()
        {
            DependencyService.Get<IFlashLight>().TorchToggle();

            // Wraps back to the first entry after the last one, so the pattern repeats.
            if (SosIndex > SosTimeArray.Count - 1)
            {
                SosIndex = 0;
            }

            // Each toggle schedules the next one-shot timer, using the current entry as the delay,
            // which forms a chain. Timer always holds the newest link, so StopLight stops the one
            // still pending and ends the chain.
            Timer = new FlashLightTimer(TimeSpan.FromMilliseconds(SosTimeArray[SosIndex]), HandleSosFlash, false);
            Timer.Start();
            SosIndex++;
        }
        void OnSosFlash()
        {
            // Resetting the index restarts the pattern from its first entry on each start or
            // resume.
            SosIndex = 0;
            // Eighteen delays in ms: six of 200, five of 600, six of 200 and one of 1000. An even
            // count of toggles means each cycle starts with the torch in the same state.
            SosTimeArray = new List<int>
            {
                200, 200, 200, 200, 200, 200,
                600, 600, 600, 600, 600,
                200, 200, 200, 200, 200, 200,
                1000
            };

            HandleSosFlash();
        }
    }
}
