/*
 * Final welcome step: it takes the area, birth year and sex gathered earlier and reads an action
 * mode from the tapped button. It builds initial user settings and a profile from these values,
 * then opens SetUpPage modally. On success the app switches to its main page; on failure it shows
 * an error and closes the modal.
 */
using BelreMex.Items;
using BelreMex.Localization;
using BelreMex.Pages.SetUp;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Welcomes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeView3 : ContentView
    {
        /// <summary>地域</summary>
        private int Area;
        /// <summary>誕生年</summary>
        private int Birth;
        /// <summary>性別</summary>
        private int Sex;
        /// <summary>行動モード</summary>
        private int Mode;
        /// <summary>
        /// ウェルカム3
        /// </summary>
        public WelcomeView3()
        {
            // With this constructor Area, Birth and Sex stay at their default of 0.
            InitializeComponent();
        }
        /// <summary>
        /// ウェルカム3
        /// </summary>
        public WelcomeView3(int area, int birth, int sex)
        {
            InitializeComponent();
            Area = area;
            Birth = birth;
            Sex = sex;
        }

        /// <summary>
        /// クリック
        /// </summary>
        private void Handle_Clicked(object sender, EventArgs e)
        {
            // Stops here when App.Processing.RunPossible() returns false, so a tap made during
            // that state opens no setup page.
            if (!App.Processing.RunPossible()) return;

            // A ClassId that is not an integer leaves mode as 0.
            int.TryParse((sender as View).ClassId, out int mode);
            Mode = mode;

            UserSettingItems userSettingItems = new UserSettingItems
            {
                UserId = "",
                PersonId = "",
                Lang = App.User.Lang,
                Push = true,
                CityCode = Area,
                Sex = Sex,
                BirthYear = Birth,
                AppVersion = App.MyDevice.AppVersion,
                OS = App.MyDevice.OS,
                DeviceToken = "",
                UserAgent = App.MyDevice.UserAgent,
                PushSettings = new PushSettings()
            };
            UserProfiles userProfiles = new UserProfiles
            {
                CityCode = Area,
                Sex = Sex,
                BirthYear = Birth,
                IsLocation = 0
            };
            SetUpPage settingPage = new SetUpPage();
            // The handler is attached before OnRefresh runs, so a LoadEnd raised during the
            // refresh is still received.
            settingPage.LoadEnd += SetUpPage_LoadEnd;
            Navigation.PushModalAsync(settingPage, false);
            settingPage.OnRefresh(Sex, userSettingItems, userProfiles, null);
        }
        /// <summary>
        /// 認証終了
        /// </summary>
        private void SetUpPage_LoadEnd(object sender, EventArgs e)
        {
            // LoadEnd passes its boolean outcome as the sender rather than a page, so any other
            // sender would make this cast throw.
            bool result = (bool)sender;
            // The page change and the alert are queued on the main thread, since LoadEnd may be
            // raised from another thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (result)
                {
                    App.SetMainPage(false);
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert(Translate.Get("AppName"), Translate.Get("LoadingSignError"), "OK");
                    Navigation.PopModalAsync(App.Animation);
                }
            });
        }
    }
}
