// Stand-in for Android.Webkit of Mono.Android: a WebView that loads nothing, with an Android 13 Chrome WebView user agent.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public int ContentHeight { get; set; }

        /// <summary>
        /// The client is dropped, so OnPageFinished never runs; Android calls it when a page
        /// finishes.
        /// </summary>
        public void SetWebViewClient(WebViewClient client) { }
    }

    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings() { }

        public string UserAgentString { get; set; } =
            $"Mozilla/5.0 (Linux; Android {Build.VERSION.Release}; {Build.Model} Build/TQ3A.230901.001; wv) AppleWebKit/537.36 " +
            "(KHTML, like Gecko) Version/4.0 Chrome/120.0.6099.230 Mobile Safari/537.36";
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }
}
