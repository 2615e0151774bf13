/*
 * Downloads a list of links from the given URL, deserializes it and shows it in a grouped list
 * with one header per type name; tapping a row opens its link with the system launcher.
 * Pull-to-refresh calls LoadingAsync and, when it reports failure, shows a modal error on the
 * parent page. The list update is posted to the main thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.Localization;
using BelreMex.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Constants = BelreMex.Common.Constants;

namespace BelreMex.Pages.SocialNetwork
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SocialNetworkView : CustomListView
    {
        string Url;

        public SocialNetworkView(Page parentPage, string url)
        {
            InitializeComponent();

            Url = url;

            // The spinner is stopped whatever the outcome, and only then is a failed load
            // reported.
            this.RefreshCommand = new Command(async () =>
            {
                bool isSuccess = await LoadingAsync();
                IsRefreshing = false;

                if (!isSuccess)
                {
                    Functions.ModalErrorMessage(parentPage, Translate.Get("NetworkError"), Translate.Get("LoadingNetworkError"), false);
                }
            });
        }

        public async Task<bool> LoadingAsync()
        {
            string result = await App.WebRequest.GetAsync(Url, null, 5);

            ObservableCollection<LinkItems> linkCollection;
            // On a failed parse this returns false before touching ItemsSource, so the rows
            // already shown stay in place.
            if (!Functions.DeserializeObject(result, out linkCollection))
                return false;

            // The update is queued rather than awaited, so the method can return true before the
            // new items appear.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Sorted by Type, then SortOrder within it. GroupBy keeps headers in the order each
                // TypeName first appears.
                ItemsSource = linkCollection
                                                .OrderBy(p => p.Type)
                                                .ThenBy(p => p.SortOrder)
                                                .GroupBy(p => p.TypeName)
                                                .Select(p => new ObservableGroupCollection<string, LinkItems>(p))
                                                .ToList();
                // The footer appears only when the service returns an empty list.
                ListFooter.IsVisible = linkCollection.Count == 0;
            });

            IsRefreshing = false;
            return linkCollection != null;
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps the row from staying highlighted after the tap.
            SelectedItem = null;
            // The Uri constructor throws if Link is not an absolute URI.
            Launcher.OpenAsync(new Uri((e.Item as LinkItems).Link));
        }
    }
}
