/*
 * Shows a shelter's details and lets the user call the shelter or open route guidance to it. The
 * phone button reads the tapped view's ShelterItems, strips hyphens and the "ー" mark from its
 * number, and places the call through the IDialer dependency service. On Android and other non-iOS
 * platforms it asks for confirmation first. The route button copies the page's own ShelterItems
 * into a RouteNavigationItems, pushes a route page modally, and pops this page once that route
 * page appears. Both buttons do nothing while App.Processing.RunPossible() is false, and loading
 * finishes at once with auto-reload off.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelreMex.Services;
using BelreMex.Items;
using BelreMex.Common;
using BelreMex.Localization;
using static BelreMex.Common.Constants;

namespace BelreMex.Pages.Maps.Layers
{
    /// <summary>
    /// 避難所情報ページクラス
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShelterInformationPage : BaseContentPage
    {
        #region プロパティ

        /// <summary>
        /// 選択時の可視化状態
        /// </summary>
        public static readonly BindableProperty IsVisibleStatusProperty = BindableProperty.Create(
        propertyName: nameof(IsVisibleStatus),
            returnType: typeof(bool),
            declaringType: typeof(ShelterInformationPage),
            defaultValue: false, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Backed by a two-way bindable property, so a XAML binding can both read it and write it
        /// back; the constructor's false matches the default.
        /// </summary>
        public bool IsVisibleStatus
        {
            get
            {
                return (bool)GetValue(IsVisibleStatusProperty);
            }
            set
            {
                SetValue(IsVisibleStatusProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// 避難所情報ページのコンストラクタ
        /// </summary>
        public ShelterInformationPage()
        {
            // コンポーネントの初期化
            InitializeComponent();
            // 自動リロード
            this.AutoReload = false;
            // 可視状態
            this.IsVisibleStatus = false;
        }

        /// <summary>
        /// ロード処理
        /// </summary>
        /// <returns></returns>
        protected override async Task<bool> LoadingAsync()
        {
            // ロード完了
            return true;
        }

        /// <summary>
        /// 電話番号表示ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handle_Tel_Clicked(object sender, EventArgs e)
        {
            // 動作不可であれば
            if (!App.Processing.RunPossible()) return;

            // Only a View carries a BindingContext, so a click from any other sender is ignored.
            if (sender is View view)
            {
                // The context is cast with "as", so a non-shelter context becomes null and the Tel
                // check below skips the call; a number such as "03-1234-5678" is dialled as
                // "0312345678".
                if (view.BindingContext != null)
                {
                    // 避難所アイテム
                    ShelterItems shelterItem = view.BindingContext as ShelterItems;
                    // 電話番号あり
                    if (shelterItem?.Tel != null)
                    {
                        // ハイフン除去
                        var number = shelterItem.Tel.Replace("-", "").Replace("ー", "");
                        // iOS端末の場合
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // iOS端末から電話
                            CallPhoneiOS(number);
                        }
                        else
                        {
                            // スマートフォン電話
                            CallPhoneDroid(number);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// スマートフォン電話
        /// </summary>
        /// <param name="telNumber"></param>
        private async void CallPhoneDroid(string telNumber)
        {
            // 電話して良いか
            if (await DisplayAlert(Translate.Get(key: "Confirm"), 
                String.Format(Translate.Get(key: "ContactPageMessage"), telNumber), 
                Translate.Get(key: "Call"), 
                Translate.Get(key: "Cancel")))
            {
                // The dial is attempted only after the user picks "Call"; a false result from Dial
                // means no call was placed, so the failure alert is shown.
                if (!DependencyService.Get<IDialer>().Dial(telNumber))
                {
                    // アラートメッセージを表示
                    await DisplayAlert(Translate.Get(key: "AppName"),
                        Translate.Get(key: "AlertTelCall"),
                        Translate.Get(key: "OK"));
                }
            }
        }

        /// <summary>
        /// iOS端末から電話
        /// </summary>
        /// <param name="telNumber"></param>
        private async void CallPhoneiOS(string telNumber)
        {
            // On iOS the number is dialled without an in-app confirmation, unlike the Android
            // path; a false result shows the same failure alert.
            if (!DependencyService.Get<IDialer>().Dial(telNumber))
            {
                // アラートメッセージを表示
                await DisplayAlert(Translate.Get(key: "AppName"),
                    Translate.Get(key: "AlertTelCall"),
                    Translate.Get(key: "OK"));
            }
        }

        /// <summary>
        /// ルート案内ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handle_Route_Clicked(object sender, EventArgs e)
        {
            // 動作不可であれば
            if (!App.Processing.RunPossible()) return;

            // バインディングコンテキスト
            var binding = this.BindingContext as ShelterItems;
            // ルート案内ページ作成
            var page = new NavigationPage(new RouteNavigationPage(
                new RouteNavigationItems()
                {
                    Id = binding.ShelterId,
                    Name = binding.ShelterName,
                    Address = binding.Address,
                    Latitude = binding.Latitude,
                    Longitude = binding.Longitude,
                    Altitude = binding.Altitude
                }))
            {
                // ThemeColor and ThemeTitleColor come from the statically imported Constants and
                // give the modal route page's bar the app's theme.
                BarBackgroundColor = ThemeColor,
                BarTextColor = ThemeTitleColor
            };
            // ルート案内ページの表示
            page.Appearing += Page_Appearing;
            // ルート案内ページを開く
            Navigation.PushModalAsync(page, App.Animation);
        }

        /// <summary>
        /// ルート案内ページ表示時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Appearing(object sender, EventArgs e)
        {
            // ページを戻る
            Navigation.PopAsync(false);
        }
    }
}
