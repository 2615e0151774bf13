/*
 * Shows a popup page with a title, an optional subtitle and a web view for a given URL. The
 * constructor sets the text and sizes the layout. The URL is handed to the web view only when the
 * page appears, and the web view is made visible once a navigation succeeds. The close button pops
 * the top popup, unless App.Processing.RunPossible() says not to.
 */
using BelreMex.Common;
using BelreMex.Localization;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages
{
    public partial class WebWatchPage
    {
        string Url { get; set; }

        public WebWatchPage (string title, string subTitle, string url)
        {
            InitializeComponent();
            Url = url;
            TitleLabel.Text = title;
            SubTitleLabel.Text = subTitle;
            SubTitleLabel.IsVisible = !string.IsNullOrEmpty(subTitle);
            // しっかりとした比率を設定
            Layout.WidthRequest = Math.Min(Math.Max(App.MyDevice.Width - 40, 320), 600);
            // Width is the device width minus 40, kept between 320 and 600. Height is 1.4 times
            // that, capped at 640. For example, a 400-wide device gives 360 by 504.
            Layout.HeightRequest = Math.Min(640, Layout.WidthRequest * 1.4);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(() =>
            {
                Web.Source = Url;
            });
        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Device.BeginInvokeOnMainThread(async () => await Navigation.PopPopupAsync(false));
            }
        }

        void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (e.Result == WebNavigationResult.Success)
                {
                    // Failed or cancelled navigations leave the web view's visibility as it was.
                    Web.IsVisible = true;
                }
            });
        }
    }
}
