/*
 * Runs the first-time setup screen. It fetches the server's app information, then checks each
 * downloadable resource set in a fixed order: hazard map, offline map, contents, evacuation sites,
 * evacuation shelters and density-specific images. A set is downloaded and extracted only when its
 * stored version differs from the server's, and the stored version is updated after each
 * successful download. A progress bar is moved forward between steps. Optionally, the device is
 * registered and the returned user ID is saved.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Common    = BelreMex.Common;
using Items     = BelreMex.Items;

namespace BelreMex.Pages.SetUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetUpView : StackLayout
    {
        public SetUpView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only when every step finishes; any download, parse or registration failure,
        /// a cancellation, or any other exception gives false. A ready-made paramAppinfo skips the
        /// request for app.json. A non-null param starts device registration, and in that case
        /// profiles must also be non-null.
        /// </summary>
        public async Task<bool> RefreshResources(CancellationTokenSource cts, int sex, Items.UserSettingItems param = null,
                                                 Items.UserProfiles profiles = null,
                                                 Items.AppItems paramAppinfo = null)
        {
            try {
                // Without a caller-supplied source, a private one is created; nothing outside can
                // cancel it, so the run can only end by finishing or failing.
                cts = cts ?? new CancellationTokenSource();

                string     result  = "";
                UpdateIndicator(0);

                Items.AppItems appinfo = paramAppinfo;
                if (paramAppinfo == null) {
                    // アプリ情報取得
                    result = await App.WebRequest.GetAsync(App.WebRequest.GetUrl("data/app.json"), null, 5);
                    // An unparsable app.json response stops setup here, before any resource or
                    // version is touched.
                    if (!Common.Functions.DeserializeObject(result, out appinfo)) {
                        return false;
                    }
                }
                // Only the date parts are compared. An end date equal to today already counts as
                // ended, and setup stops after showing the notice.
                if (appinfo.EndOfServiceDate != null && appinfo.EndOfServiceDate.Value.Date <= System.DateTime.Now.Date) {
                    // サービス終了の通知
                    Device.BeginInvokeOnMainThread(() => {
                        // The alert is posted to the main thread, because this method may resume
                        // on another thread after an await.
                        Application.Current.MainPage.DisplayAlert(Localization.Translate.Get("AppName"), Localization.Translate.Get("AppServiceEnd"), "OK");
                    });
                    return false;
                }
                UpdateIndicator(10);

                // ハザードマップ更新
                cts.Token.ThrowIfCancellationRequested();
                // Each version is saved right after its own download succeeds. If a later step
                // fails, the earlier sets keep their new versions, so the next run downloads only
                // the sets that are still out of date.
                if (!App.VersionInfo.HazardMap.Equals(appinfo.ResourceVersion.HazardMap)) {
                    string url = App.WebRequest.GetCDNUrl("map/hazard.zip");
                    var  isSuccess = await Common.Functions.DownloadExtractZipFile(url, "hazard", "hazard.zip", cts.Token, true);
                    if (isSuccess) {
                        App.VersionInfo.Set("HazardMap", appinfo.ResourceVersion.HazardMap);
                    } else {
                        return false;
                    }
                }
                UpdateIndicator(20);

                // オフラインマップ更新
                cts.Token.ThrowIfCancellationRequested();
                if (!App.VersionInfo.OfflineMap.Equals(appinfo.ResourceVersion.OfflineMap)) {
                    string url = App.WebRequest.GetCDNUrl("offlinemap/tiles.zip");
                    var  isSuccess = await Common.Functions.DownloadExtractZipFile(url, "offlinemap", "tiles.zip", cts.Token, false);
                    if (isSuccess) {
                        App.VersionInfo.Set("OfflineMap", appinfo.ResourceVersion.OfflineMap);
                    } else {
                        return false;
                    }
                }
                UpdateIndicator(40);


                // コンテンツ更新
                cts.Token.ThrowIfCancellationRequested();
                if (!App.VersionInfo.Contents.Equals(appinfo.ResourceVersion.Contents)) {
                    string url = App.WebRequest.GetCDNUrl("contents/html.zip");
                    var  isSuccess = await Common.Functions.DownloadExtractZipFile(url, "Contents", "html.zip", cts.Token, true);
                    if (isSuccess) {
                        App.VersionInfo.Set("Contents", appinfo.ResourceVersion.Contents);
                    } else {
                        return false;
                    }
                }
                UpdateIndicator(60);

                // 避難場所更新
                cts.Token.ThrowIfCancellationRequested();
                if (!App.VersionInfo.EvacuationSite.Equals(appinfo.ResourceVersion.EvacuationSite)) {
                    string url = App.WebRequest.GetCDNUrl("map/EvacuationSite.zip");
                    var  isSuccess = await Common.Functions.DownloadExtractZipFile(url, "EvacuationSite", "EvacuationSite.zip", cts.Token, true);
                    if (isSuccess) {
                        App.VersionInfo.Set("EvacuationSite", appinfo.ResourceVersion.EvacuationSite);
                    } else {
                        return false;
                    }
                }
                UpdateIndicator(70);

                // 避難所更新
                cts.Token.ThrowIfCancellationRequested();
                if (!App.VersionInfo.EvacuationShelters.Equals(appinfo.ResourceVersion.EvacuationShelters)) {
                    string url = App.WebRequest.GetCDNUrl("map/EvacuationShelters.zip");
                    var  isSuccess = await Common.Functions.DownloadExtractZipFile(url, "EvacuationShelters", "EvacuationShelters.zip", cts.Token, true);
                    if (isSuccess) {
                        App.VersionInfo.Set("EvacuationShelters", appinfo.ResourceVersion.EvacuationShelters);
                    } else {
                        return false;
                    }
                }
                UpdateIndicator(80);

                // 画像更新
                if (!App.VersionInfo.Images.Equals(appinfo.ResourceVersion.Images)) {
                    // The server path depends on the device's density string, but the archive is
                    // always saved under the name images.zip.
                    string url = App.WebRequest.GetCDNUrl(string.Format("images/{0}.zip", App.MyDevice.DensityString));
                    var  isSuccess = await Common.Functions.DownloadExtractZipFile(url, "images", "images.zip", cts.Token, true);
                    if (isSuccess) {
                        App.VersionInfo.Set("Images", appinfo.ResourceVersion.Images);
                    } else {
                        return false;
                    }
                }
                UpdateIndicator(100);

                if (param != null) {
                    // 新規登録が必要な場合
                    result = await App.WebRequest.PostJsonAsync(App.WebRequest.GetUrl("register/device"), 
                                                                JsonConvert.SerializeObject(param), 5);
                    // If the registration reply cannot be parsed, false is returned. The resource
                    // versions saved above stay in place.
                    if (!Common.Functions.DeserializeObject(result, out Items.UserSettingItems signResult)) {
                        return false;
                    }
                    // サーバーから与えられたユーザーIDを保存
                    profiles.UserId = signResult.UserId;
                    App.User.SignUp(signResult);
                }
                UpdateIndicator(100);
                return true;
            } catch (OperationCanceledException) {
                return false;
            } catch (Exception) {
                return false;
            }
        }


        /// <summary>
        /// 初期データ設定プログレスインディケーター更新
        /// </summary>
        /// <param name="progressPercentage"> 0 ~ 100 </param>
        private async void UpdateIndicator(int progressPercentage)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Dividing by 100.0 keeps the width fractional. For example, 40 gives a width of
                // 0.4, whereas integer division would give 0 for every value below 100.
                AbsoluteLayout.SetLayoutBounds(Indicator, new Rectangle(0, 0, progressPercentage / 100.0, 1));
            });
            // アニメーション
            await Task.Delay(250);
        }
    }
}
