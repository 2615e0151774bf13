/*
 * Popup page that shows a person's entered details for confirmation and, on confirm, posts them to
 * a person finder service. The detail constructor fills a nested ViewModel and binds it to the
 * page. The register handler shows a loading popup, has PersonFinder.WriteBuffer build XML from
 * the model, posts it with App.WebRequest, reports success or failure and closes the top popup.
 * Both handlers first pass the App.Processing.RunPossible double-tap check.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

using BelreMex;

using BelreMex.Localization;

namespace BelreMex.Pages.Safety
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinderConfirmPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Shared by the constructor and the register handler, so whatever is displayed, including
        /// "-" placeholders, is also what gets sent.
        /// </summary>
        ViewModel Model = new ViewModel();

        /// <summary>
        /// コンストラクター
        /// </summary>
        public FinderConfirmPage()
        {
            // This overload leaves Model empty and never sets BindingContext, so the bindings have
            // no data.
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public FinderConfirmPage(string name, int sex, string tel, string memo, Position position) {
            InitializeComponent();

            // Null or empty text becomes "-", both on screen and in the posted XML.
            this.Model.Name = string.IsNullOrEmpty(name) ? "-" : name;  // 名前
            this.Model.Sex = sex;                                       // 性別
            this.Model.Tel = string.IsNullOrEmpty(tel) ? "-" : tel;     // 電話
            this.Model.Memo = string.IsNullOrEmpty(memo) ? "-" : memo;  // メモ

            // 位置情報
            if(position != null) { this.Model.Position = string.Format("{0}{2}{1}", position.Latitude, position.Longitude, Environment.NewLine); }

            // ビューモデルの指定
            this.BindingContext = Model;
        }

        // google person finder 登録
        async void Handle_Clicked_PersonFinder(object sender, System.EventArgs e)
        {
            // ダブルタップ防止
            if (!App.Processing.RunPossible()) { return; }

            // There is no catch, so an exception from building or posting still leaves this
            // handler after the finally block pops the top popup. Pushes and pops are queued to
            // the main thread and not awaited.
            try
            {
                // モーダルが開いていたら閉じる
                if (PopupNavigation.Instance.PopupStack.Count > 0) { Device.BeginInvokeOnMainThread(async () => await Navigation.PopPopupAsync(false)); }

                // ローディング表示
                Device.BeginInvokeOnMainThread(async () => { await Navigation.PushPopupAsync(new LoadingPage(Translate.Get("DataRegistrering")), false); });

                // 接続クラスの設定
                BelreMex.PersonFinder.PersonFinder pf = new BelreMex.PersonFinder.PersonFinder();

                // XML 書き込み
                string xml = pf.WriteBuffer(App.User.PersonId, this.Model.Name, this.Model.Sex, this.Model.Tel, this.Model.Memo, this.Model.Position);

                // 書き込み
                string result = await App.WebRequest.PostStringContentAsync(BelreMex.PersonFinder.PersonFinder.WRITE_URL, xml, 60);

                // CheckResponse alone decides which message is shown. Both cases use
                // ModalErrorMessage with the app name as the title.
                if(App.WebRequest.CheckResponse(result)) { Common.Functions.ModalErrorMessage(Application.Current.MainPage, Translate.Get("AppName"), Translate.Get("PersonRegistrered"), false); }
                else { Common.Functions.ModalErrorMessage(Application.Current.MainPage, Translate.Get("AppName"), Translate.Get("PersonNotRegistrered"), false); }
            }
            finally
            {
                // モーダルが開いていたら閉じる
                if (PopupNavigation.Instance.PopupStack.Count > 0) { Device.BeginInvokeOnMainThread(async () => await Navigation.PopPopupAsync(false)); }
            }
        }

        /// <summary>
        /// キャンセルクリック
        /// </summary>
        void Handle_Clicked(object sender, System.EventArgs e)
        {
            // ダブルタップ防止
            if (!App.Processing.RunPossible()) { return; }

            // モーダルが開いていたら閉じる
            if (PopupNavigation.Instance.PopupStack.Count > 0) { Device.BeginInvokeOnMainThread(async () => await Navigation.PopPopupAsync(false)); }
        }



        /// <summary>
        /// ビューモデルクラス
        /// </summary>
        class ViewModel
        {
            public string Name { set; get; }
            public int Sex { set; get; }                        // 性別
            public string SexString {
                get
                {
                    // Only 1 and 2 have their own text. Any other value, such as 0 or 3, falls to
                    // the default text.
                    switch(this.Sex) {
                        case 1: return Translate.Get("Sex1"); // 男
                        case 2: return Translate.Get("Sex2"); // 女
                        default: return Translate.Get("Sex3");// 秘密
                    }
                }
            }
            public string Tel { set; get; }
            public string Memo { set; get; }
            /// <summary>
            /// Latitude and longitude on two lines, so 35.6 and 139.7 give "35.6", a line break,
            /// then "139.7". It stays null when no position was passed.
            /// </summary>
            public string Position { set; get; }
        }
    }
}
