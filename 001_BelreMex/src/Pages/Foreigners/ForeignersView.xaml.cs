/*
 * Downloads a JSON list of links for the user's language, groups them by type name into the list,
 * and opens a tapped link in the browser. The constructor taking a parent page wires the refresh
 * command to LoadingAsync and shows a modal network error on that page when loading fails.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Net.Http;
using BelreMex.Common;
using BelreMex.Items;

namespace BelreMex.Pages.Foreigners
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForeignersView : Views.CustomListView
	{
		public ForeignersView()
		{
			this.InitializeComponent();
		}

		public ForeignersView(Page parentPage)
		{
			this.InitializeComponent();

			this.RefreshCommand = new Command(async () =>
			{
				bool isSuccess = await this.LoadingAsync();
				// Cleared here as well because LoadingAsync returns early on failure without
				// clearing it.
				this.IsRefreshing = false;
				if (isSuccess == false)
				{
					Common.Functions.ModalErrorMessage(
						parentPage,
						Localization.Translate.Get("NetworkError"),
						Localization.Translate.Get("LoadingNetworkError"),
						false);
				}
			});
		}

		public async Task<bool> LoadingAsync()
		{
			//通信する
			string url = App.WebRequest.GetUrl("data/json/foreignerslink/" + App.User.Lang + ".json");
			string result = await App.WebRequest.GetAsync(url);

			//通信結果チェック
			if (Common.Functions.DeserializeObject(
				result,
				out ObservableCollection<LinkItems> linkCollection) == false)
			{
				// A failed deserialization reports failure to the caller, which shows the error
				// dialog.
				return false;
			}

			Device.BeginInvokeOnMainThread(() =>
			{
				// Sorted by Type, then SortOrder within it. GroupBy keeps groups in order of each
				// TypeName's first item.
				this.ItemsSource = linkCollection
					.OrderBy(p => p.Type)
					.ThenBy(p => p.SortOrder)
					.GroupBy(p => p.TypeName)
					.Select(p => new ObservableGroupCollection<string, LinkItems>(p))
					.ToList();
				// The footer shows only when the download holds zero links.
				this.ListFooter.IsVisible = linkCollection.Count == 0;
			});

			this.IsRefreshing = false;

			return linkCollection != null;
		}

		private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// Deselects the row so it does not stay highlighted after opening the link.
			this.SelectedItem = null;
			Browser.OpenAsync(new Uri((e.Item as LinkItems).Link));
		}
	}
}
