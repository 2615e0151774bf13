/*
 * A WebView extended with bindable Title and Uri values and an async way to run script in the
 * loaded page.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// WebView。表示中のページのタイトルと、スクリプトの実行
    /// </summary>
    public class WebViewer : WebView
    {
        /// <summary>
        /// Both default to null, and this class never sets Title, so it stays null until something
        /// assigns it.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(WebViewer), null);
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(WebViewer), null);

        /// <summary>表示中のページのタイトル</summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>iOSでローカルのファイルを開くURI</summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        /// <summary>スクリプトを実行して結果を返す</summary>
        public Task<string> GetJsRequested(string script)
        {
            // Wraps EvaluateJavaScriptAsync; the task completes with the script's result as a
            // string, so callers must await it before using the value.
            return EvaluateJavaScriptAsync(script);
        }
    }
}
