/*
 * Starts the app and holds state that every screen shares: the settings objects, the HTTP helper,
 * device info and the file service are static, so any page reaches them through App. The
 * constructor first reads device info and the file service, then picks the first screen. With no
 * user id it opens the welcome flow inside a themed navigation bar. Otherwise a set-up page stays
 * on screen while SetMainPage checks app.json, refreshes resources and swaps in the main page.
 * Sleep and Resume pass the lifecycle changes on to any subscriber.
 */
using System;
using BelreMex.Common;
using BelreMex.Configs;
using BelreMex.Http;
using BelreMex.Items;
using BelreMex.Pages;
using BelreMex.Pages.SetUp;
using BelreMex.Pages.Welcomes;
using BelreMex.Services;
using BelreMex.Setting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// XAML is compiled (XamlC) in the whole library.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace BelreMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>利用者の設定</summary>
        public static UserSetting User { get; } = new UserSetting();
        /// <summary>端末にあるリソースのバージョン</summary>
        public static VersionSetting VersionInfo { get; } = new VersionSetting();
        /// <summary>「次回から表示しない」の設定</summary>
        public static MessageCheckerSetting MessageChecker { get; } = new MessageCheckerSetting();
        /// <summary>獲得ポイント</summary>
        public static PointSetting Points { get; } = new PointSetting();
        /// <summary>
        /// One shared request helper, used through App by other code such as Directions.Core.Route.
        /// </summary>
        public static WebRequest WebRequest { get; } = new WebRequest();
        /// <summary>画面遷移の連打防止</summary>
        public static NavigateProcessing Processing { get; } = new NavigateProcessing();
        /// <summary>画面遷移をアニメーションさせるか</summary>
        public static bool Animation { get; set; } = true;
        /// <summary>
        /// Filled in the constructor and null before it runs; WebRequest.SendAsync checks for null
        /// before it reads the user agent.
        /// </summary>
        public static DeviceInfo MyDevice { get; private set; }
        /// <summary>
        /// Filled in the constructor; Functions and ImageResourceConverter build file paths through
        /// it, so they need the App constructor to have run.
        /// </summary>
        public static IFile FileService { get; private set; }

        /// <summary>アプリがバックグラウンドに入った</summary>
        public static event EventHandler Sleep;
        /// <summary>アプリがフォアグラウンドに戻った</summary>
        public static event EventHandler Resume;

        public App()
        {
            InitializeComponent();
            // Set before SetMainPage is called below, so its first request already sends the
            // device's user agent.
            MyDevice = DependencyService.Get<IDeviceInfo>().Get();
            FileService = DependencyService.Get<IFile>();

            if (string.IsNullOrEmpty(User.UserId))
            {
                // 初回起動: 言語を選んでから初期設定へ
                var welcome = new WelcomePage();
                welcome.Content = new WelcomeView1(welcome);
                MainPage = new NavigationPage(welcome)
                {
                    BarBackgroundColor = Constants.ThemeColor,
                    BarTextColor = Constants.ThemeTitleColor
                };
            }
            else
            {
                // 2回目以降: 更新を確認してからメイン画面へ
                MainPage = new SetUpPage();
                // Not awaited: the constructor returns with SetUpPage showing, and the main page
                // replaces it once the check finishes.
                SetMainPage(true);
            }
        }

        /// <summary>
        /// メイン画面を表示する
        /// </summary>
        /// <param name="isCheckUpdate">先にサービスの終了とリソースの更新を確認する</param>
        public static async void SetMainPage(bool isCheckUpdate)
        {
            if (isCheckUpdate)
            {
                // Waits 5 seconds at most. A failed request returns a marker string that is not
                // JSON, so DeserializeObject returns false and the resources already on the device
                // are kept.
                var json = await WebRequest.GetAsync(WebRequest.GetUrl("data/app.json"), null, 5);
                // 取得できなければ、端末にあるリソースのまま表示する
                if (Functions.DeserializeObject(json, out AppItems appinfo))
                {
                    // The method stops here only when the refresh returns false and the
                    // end-of-service date is today or earlier. A null date makes the lifted
                    // comparison false, so the main page is still shown.
                    var isRefreshed = await SetUpFunc.RefreshResources(appinfo);
                    // サービス終了: 案内を表示したまま止まる
                    if (!isRefreshed && appinfo.EndOfServiceDate?.Date <= DateTime.Now.Date) return;
                }
            }
            // Replaces the whole page tree, which is also how ChangeLanguage rebuilds every text
            // in the new language.
            Current.MainPage = new MainPage();
        }

        /// <summary>
        /// 表示言語を変える
        /// </summary>
        public static async void ChangeLanguage(string lang)
        {
            // The two mail and notice flags are passed back with their current values, together
            // with the new language.
            if (await User.ChangePushSetting(lang, User.IsRecivedBousaiMail, User.IsRecivedNotice, true))
            {
                // 表示中の文言は作り直さないと変わらない
                SetMainPage(false);
            }
            else
            {
                // isNextPage is false, so the device settings screen is not opened after the
                // alert.
                Functions.ModalErrorMessage(Current.MainPage, Localization.Translate.Get("NetworkError"), Localization.Translate.Get("LoadingNetworkError"), false);
            }
        }

        protected override void OnSleep()
        {
            // The null-conditional call makes a missing subscriber harmless.
            Sleep?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnResume()
        {
            Resume?.Invoke(this, EventArgs.Empty);
        }
    }
}
