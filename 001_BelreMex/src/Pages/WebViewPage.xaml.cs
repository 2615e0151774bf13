using BelreMex.Common;
using BelreMex.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelreMex.Pages
{
    /// <summary>
    /// Web表示ページクラス
    /// </summary>
    public partial class WebViewPage : BaseContentPage
    {
        /// <summary>
        /// ホストドメイン
        /// </summary>
        public string Host { get; private set; }

        /// <summary>
        /// URL
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// 同一ドメインの場合はStayにする
        /// </summary>
        private bool IsStaySameDomain;

        /// <summary>
        /// 閉じるボタンの表示有無
        /// </summary>
        private bool IsCloseButtonVisible;

        /// <summary>
        /// ページ描写後のWeb遷移を有効化するか
        /// </summary>
        private bool IsNavigate;

        /// <summary>
        /// 完了時イベント
        /// </summary>
        private EventHandler Compleated;

        /// <summary>
        /// Loadedと同じURLの場合は、Openし（遷移しない）
        /// </summary>
        private string LoadedUrl = null;

        /// <summary>
        /// ドメインがこのリストに含まれる場合は、Open
        /// </summary>
        private List<string> OpenDomain = new List<string>()
        {
            "www.google.co.jp",
            "google.co.jp"
        };

        /// <summary>
        /// ドメインがこのリストに含まれる場合は、Stay
        /// </summary>
        private List<string> StayDomain = new List<string>()
        {
            "www.youtube.com"
        };

        public WebViewPage()
        {
            InitializeComponent();
            AutoReload = false;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="url">URL</param>
        /// <param name="isStaySameDomain">同一ドメインの場合はStayにする</param>
        /// <param name="isCloseButtonVisible">閉じるボタンの表示有無</param>
        /// <param name="isNavigate">ページ描写後のWeb遷移を有効化するか</param>
        /// <param name="compleated">表示完了時イベント</param>
        public WebViewPage(string title, string url, bool isStaySameDomain, bool isCloseButtonVisible = true, 
            bool isNavigate = false, EventHandler compleated = null)
        {
            InitializeComponent();
            AutoReload = false;
            Title = title;
            IsCloseButtonVisible = isCloseButtonVisible;
            IsNavigate = isNavigate;
            Compleated = compleated;

            if (!isCloseButtonVisible)
            {
                // When there is no close button, the whole toolbar is emptied.
                ToolbarItems.Clear();
            }

            Url = url;
            // The constructor needs an absolute URL; a relative or malformed one makes new Uri
            // throw here.
            Host = new Uri(url).Host;
            // The starting URL is treated as already loaded, so its first navigation is not
            // redirected elsewhere.
            LoadedUrl = url;

            // Loading covers the whole body and stays on top until the first Navigated event
            // removes it.
            AbsoluteLayout.SetLayoutFlags(Loading, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(Loading, new Rectangle(0.0, 0.0, 1.0, 1.0));
            Body.Children.Add(Loading);

            IsStaySameDomain = isStaySameDomain;
        }

        //////////////////////////////////////////////////
        //
        // OVERRIDE
        //
        //////////////////////////////////////////////////

        /// <summary>
        /// 非同期ロード処理
        /// </summary>
        /// <returns>trueでOK</returns>
        protected async override Task<bool> LoadingAsync()
        {
            // Loadingを見せるためDelayさせる
            await Task.Delay(250);

            Device.BeginInvokeOnMainThread(()=>
            {
                // Any earlier error view is removed before the source is set again, so a retry
                // starts from a blank state.
                Body.Children.Remove(LoadingError);
                Web.Source = Url;
            });

            return true;

        }

        //////////////////////////////////////////////////
        //
        // PRIVATE EVENT HANDLE
        //
        //////////////////////////////////////////////////

        #region ■WebView関連のイベント

        /// <summary>
        /// WebView遷移イベントハンドリング
        /// </summary>
        /// <param name="sender">send source</param>
        /// <param name="e">WebNavigatingEventArgs</param>
        private void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // URLのドメインチェックを行う
            Uri uri = new Uri(e.Url);

            // メールが含まれているものは、本体で開くのをやめる
            if ((uri.ToString().Contains("@") && !IsNavigate) || (IsNavigate && !LoadedUrl.Equals(e.Url)))
            {
                // When IsNavigate is set, every navigation but the load of the current page is
                // cancelled here, including the page's own later link clicks and mail links, so each
                // one opens as a new modal page instead, whose own load is then left to run.
                e.Cancel = true;
                Navigate(new Uri(e.Url));
            }
            // 許可ドメインリストにあれば、遷移しない
            else if(OpenDomain.Contains(uri.Host))
            {
                e.Cancel = true;
                Navigate(new Uri(e.Url));
            }
            // StayDomainリストにあれば、遷移する
            else if (StayDomain.Contains(uri.Host))
            {
                e.Cancel = false;
            }
            else
            {
                // A URL with no host, or the same URL as the one last loaded, is left to load
                // here, so the initial load and reloads of the current page are never cancelled.
                if (!string.IsNullOrEmpty(uri.Host) && LoadedUrl.Equals(e.Url) == false)
                {
                    // With same-domain staying on, links to the host of the starting URL load in
                    // this view; everything else is cancelled and handed to Navigate.
                    if( IsStaySameDomain && new Uri(e.Url).Host == Host)
                    {
                        return;
                    }
                    else
                    {
                        e.Cancel = true;
                        Navigate(new Uri(e.Url));
                    }
                }
            }
        }

        /// <summary>
        /// WebView遷移完了イベントハンドリング
        /// </summary>
        /// <param name="sender">send source</param>
        /// <param name="e">WebNavigatedEventArgs</param>
        private void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Body.Children.Remove(Loading);

                // 完了時
                if (e.Result == WebNavigationResult.Success)
                {
                    Body.Children.Remove(Loading);
                    Web.IsVisible = true;
                    // Recording the URL that just succeeded lets Handle_Navigating treat a repeat
                    // navigation to it as the current page rather than a new link.
                    LoadedUrl = e.Url;
                    if (string.IsNullOrEmpty(Title))
                    {
                        // document.title is read and assigned to Title on the main thread, so the
                        // title appears only after the script call returns.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            Title = await Web.GetJsRequested("document.title;");
                        });
                    }

                    // 完了イベントがあれば実行
                    Compleated?.Invoke(sender, e);
                }
                // エラー時
                else
                {
                    HtmlWebViewSource source = new HtmlWebViewSource()
                    {
                        Html = Functions.GetNetworkPageErrorHtml()
                    };

                    // The completion handler is dropped on failure, so it never fires for the
                    // error page or for any later successful load of this page.
                    Compleated = null;
                    // Showing the error page as an HtmlWebViewSource raises another Navigated
                    // event, and that one reports Success.
                    Web.Source = source;
                }
            });

        }

        /// <summary>
        /// Web遷移
        /// </summary>
        /// <param name="uri">URI</param>
        private void Navigate(Uri uri)
        {
            // モーダルで表示
            if (IsNavigate)
            {
                string url = uri.AbsoluteUri;
                if (url.Contains("?"))
                {
                    // A Unix-time query value is appended so each modal load has a distinct URL;
                    // the existing query string decides whether it is joined with "&" or "?".
                    url = url + "&utm=" + Functions.GetNowUnixTime();
                }
                else
                {
                    url = url + "?utm=utm" + Functions.GetNowUnixTime();
                }
                // The modal page inherits this page's flags, but it gets an empty title, so its
                // title is filled in from document.title once it has loaded.
                Navigation.PushModalAsync(new NavigationPage(new WebViewPage(string.Empty, url, IsStaySameDomain, IsCloseButtonVisible, IsNavigate))
                {
                    BarTextColor = Color.White
                }, App.Animation);
            }
            // 外部ブラウザで遷移
            else
            {
                Device.OpenUri(uri);
            }
        }

        /// <summary>
        /// スピーカーボタンクリック時イベントハンドリング
        /// </summary>
        /// <param name="sender">send source</param>
        /// <param name="e">EventArgs</param>
        private async void Speaker_Clicked(object sender, EventArgs e)
        {
            await Speakers.OnSpeaker(Speaker, Web);
        }

        #endregion

    }
}
