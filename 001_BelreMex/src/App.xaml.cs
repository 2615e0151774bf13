using System;
using BelreMex.Common;
using BelreMex.Configs;
using BelreMex.Http;
using BelreMex.Pages.Welcomes;
using BelreMex.Services;
using BelreMex.Setting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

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
        public static WebRequest WebRequest { get; } = new WebRequest();
        /// <summary>画面遷移の連打防止</summary>
        public static NavigateProcessing Processing { get; } = new NavigateProcessing();
        /// <summary>画面遷移をアニメーションさせるか</summary>
        public static bool Animation { get; set; } = true;
        public static DeviceInfo MyDevice { get; private set; }
        public static IFile FileService { get; private set; }

        /// <summary>アプリがバックグラウンドに入った</summary>
        public static event EventHandler Sleep;
        /// <summary>アプリがフォアグラウンドに戻った</summary>
        public static event EventHandler Resume;

        public App()
        {
            InitializeComponent();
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
        }

        /// <summary>
        /// メイン画面を表示する
        /// </summary>
        public static void SetMainPage(bool isCheckUpdate)
        {
            // TODO: the main screen (MainPage with its tabs) joins the build with the server issue.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 表示言語を変える
        /// </summary>
        public static void ChangeLanguage(string lang)
        {
            // TODO: rebuilds the main screen, which joins the build with the server issue.
            throw new NotImplementedException();
        }

        protected override void OnSleep()
        {
            Sleep?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnResume()
        {
            Resume?.Invoke(this, EventArgs.Empty);
        }
    }
}
