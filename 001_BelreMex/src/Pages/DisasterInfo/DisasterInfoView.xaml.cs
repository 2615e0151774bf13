/*
 * Shows disaster info entries fetched as JSON for the user's language, newest first, and opens a
 * detail page when a row is tapped. Pull-to-refresh calls LoadingAsync through RefreshCommand, and
 * a failed load is reported in a modal error on the parent page. Only the parentPage constructor
 * sets up the refresh command.
 */
using Newtonsoft.Json;
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace BelreMex.Pages.DisasterInfo
{
    public partial class DisasterInfoView : ListView
    {
        public DisasterInfoView()
        {
            InitializeComponent();
        }

        public DisasterInfoView(Page parentPage)
        {
            InitializeComponent();

            //リフレッシュコマンド
            RefreshCommand = new Command(async () =>
            {
                if (await LoadingAsync() == false)
                {
                    Functions.ModalErrorMessage(parentPage,
                        Localization.Translate.Get("NetworkError"),
                        Localization.Translate.Get("LoadingNetworkError"), false);
                }
                // This runs after both success and failure, so the refresh spinner always stops.
                IsRefreshing = false;
            });

        }


        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            //押しっぱなし対応
            SelectedItem = null;

            var data = e.Item as DisasterInfoItems;
            if (data != null)
            {
                // The tapped item becomes the detail page's binding context, and taps on anything
                // that is not a DisasterInfoItems are ignored.
                Navigation.PushAsync(new DisasterInfoDetailPage { BindingContext = data }, App.Animation);
            }

        }

        public async Task<bool> LoadingAsync()
        {
            string url = App.WebRequest.GetUrl("data/json/bousaimail/" + App.User.Lang + ".json", null);
            var dic = new Dictionary<string, string>
            {
                { "language", App.User.Lang },
            };
            var json = await App.WebRequest.GetAsync(url, dic, 5);
            // If deserializing fails, the method returns false and the current rows stay as they
            // are.
            if (!Functions.DeserializeObject(json, out List<DisasterInfoItems> message))
            {
                return false;
            }

            // The UI update is queued to the main thread, so true is returned before ItemsSource
            // is replaced.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Newest first by UpdatedAt. An empty list shows the NoData footer instead of rows.
                var data = message.OrderByDescending(x => x.UpdatedAt).ToArray();
                ItemsSource = data;
                FooterMessage.IsVisible = data.Length == 0;
            });
            return true;
        }
    }
}
