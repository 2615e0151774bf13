/*
 * Makes an ExtendedWebView size itself to its page content. A custom WebViewClient waits after
 * each page load, then sets the element's HeightRequest to the native WebView's content height. It
 * finishes by calling OnLoaded on the element.
 */
using Android.Content;
using Android.Webkit;
using BelreMex.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedWebView), typeof(BelreMex.Droid.Renderers.ExtendedWebViewRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class ExtendedWebViewRenderer : WebViewRenderer
    {
        public ExtendedWebViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The client is installed only when the new element is an ExtendedWebView and there was no
        /// old element, so it is set once per renderer.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            var extWebView = e.NewElement as ExtendedWebView;
            if (extWebView != null && e.OldElement == null)
            {
                Control.SetWebViewClient(new ExtendedWebViewClient(extWebView));
            }
        }

        private class ExtendedWebViewClient : WebViewClient
        {
            private readonly ExtendedWebView _control;

            public ExtendedWebViewClient(ExtendedWebView control)
            {
                _control = control;
            }

            /// <summary>
            /// The method is async void, so the 500 ms wait does not block the WebView. Base
            /// OnPageFinished runs after the wait, while the main-thread update may still be
            /// queued.
            /// </summary>
            public override async void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                if (_control != null)
                {
                    Console.WriteLine("view.ContentHeight:{0}", view.ContentHeight);

                    //ロード完了時、WebViewの描画処理が完了しておらずcontentHeightの値が不正に取得されるため、500ミリ秒待つようにしています
                    //（スクロールビュー内のラベルの行数が増えた。動的に表示する項目が増えてスクロールビュー内の部品が増えた等）
                    //2020/11/30
                    await Task.Delay(500);

                    // ContentHeight is read inside the main-thread callback, after the wait.
                    // Exceptions from updating the element are caught and ignored.
                    Device.BeginInvokeOnMainThread(() =>
                   {
                       try
                       {

                           _control.VerticalOptions = Xamarin.Forms.LayoutOptions.Start;
                           _control.HeightRequest = view.ContentHeight;
                           _control.OnLoaded();
                       }
                       catch
                       {
                       }

                   });

                }
                base.OnPageFinished(view, url);
            }
        }
    }
}
