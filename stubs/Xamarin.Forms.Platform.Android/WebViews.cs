// The headless platform's web views: a shown WebView loads its source (http, file or HTML), raises
// Navigating and Navigated as the native one would, and answers the scripts the app runs on it.
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using HtmlAgilityPack;

namespace Xamarin.Forms.Platform.Android
{
    public static class WebViews
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static readonly ConditionalWeakTable<WebView, HtmlDocument> Pages = new ConditionalWeakTable<WebView, HtmlDocument>();
        static readonly ConditionalWeakTable<WebView, string> Hooked = new ConditionalWeakTable<WebView, string>();

        /// <summary>The loaded page's title, or null.</summary>
        public static string Title(WebView view) => Pages.TryGetValue(view, out var page) ? Clean(page.DocumentNode.SelectSingleNode("//title")?.InnerText) : null;

        /// <summary>The loaded page's text, or null.</summary>
        public static string Text(WebView view) => Pages.TryGetValue(view, out var page) ? Clean((page.DocumentNode.SelectSingleNode("//body") ?? page.DocumentNode).InnerText) : null;

        internal static void Show(WebView view)
        {
            if (Hooked.TryGetValue(view, out _)) return;
            Hooked.Add(view, "");
            view.EvaluateJavaScriptRequested += script => Task.FromResult(Evaluate(view, script));
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName) Load(view);
            };
            if (view.Source != null) Load(view);
        }

        static async void Load(WebView view)
        {
            var source = view.Source;
            var url = (source as UrlWebViewSource)?.Url;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            // Android raises none for HTML, which it loads with its asset base URL.
            if (url != null) view.SendNavigating(navigating);
            if (navigating.Cancel) return;
            string html = null;
            try
            {
                if (source is HtmlWebViewSource htmlSource) html = htmlSource.Html;
                else if (url != null && new Uri(url).IsFile) html = File.ReadAllText(new Uri(url).LocalPath);
                else if (url != null) html = await Client.GetStringAsync(url);
            }
            catch (Exception)
            {
            }
            var page = new HtmlDocument();
            page.LoadHtml(html ?? "");
            Pages.AddOrUpdate(view, page);
            view.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, html != null ? WebNavigationResult.Success : WebNavigationResult.Failure));
            Screen.OnChanged();
        }

        /// <summary>
        /// No JavaScript runs in this stub: a script containing document.title gets the parsed
        /// title, one containing innerText gets the body text, and any other gets null, where an
        /// Android WebView would run the script.
        /// </summary>
        static string Evaluate(WebView view, string script)
        {
            if (script.Contains("document.title")) return Title(view);
            if (script.Contains("innerText")) return Text(view);
            return null;
        }

        static string Clean(string text) => text == null ? null : HtmlEntity.DeEntitize(string.Join(" ", text.Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)));
    }
}
