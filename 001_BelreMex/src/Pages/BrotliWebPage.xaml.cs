/*
 * Shows a titled page that fetches HTML over HTTP and renders it in a WebView. If the response
 * fails the check or equals the 404 marker, a network error page is shown instead. LoadingAsync
 * downloads the markup and hands it to the WebView on the main thread. The navigation handler then
 * fills in an empty page title from the loaded document.
 */
using System;
using System.Threading.Tasks;
using BelreMex.Http;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

using BelreMex.Common;

namespace BelreMex.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrotliWebPage : BaseContentPage
    {
        private string Url;

        public BrotliWebPage()
        {
            InitializeComponent();
            AutoReload = false;
        }

        public BrotliWebPage(string title, string url)
        {
            InitializeComponent();

            this.Title = title;
            this.Url = url;

            Web.Navigated += Web_Navigated;
        }

        void Web_Navigated(object sender, WebNavigatedEventArgs e)
        {
            if (e.Result == WebNavigationResult.Success)
            {
                // A title passed to the constructor takes priority over the document's own title.
                if (string.IsNullOrEmpty(this.Title))
                {
                    this.Title = Web.Title;
                }
            }
        }

        protected async override Task<bool> LoadingAsync()
        {
            var html = await App.WebRequest.GetAsync(Url, null, 5);

            if (string.IsNullOrEmpty(html) == true)
            {
                // Returns false without touching the WebView, so any previously shown content
                // stays.
                return false;
            }

            if (App.WebRequest.CheckResponse(html) == false || html == WebRequest.RESPONSE_404)
            {
                html = Functions.GetNetworkPageErrorHtml();
            }

            var source = new HtmlWebViewSource
            {
                Html = html
            };

            // The source is set on the UI thread because the code after the await may not be
            // running there.
            Device.BeginInvokeOnMainThread(() =>
            {
                Web.Source = source;
            });

            return true;
        }

        void Speaker_Clicked(object sender, EventArgs e)
        {
            Speakers.OnSpeaker(Speaker, Web);
        }
    }
}
