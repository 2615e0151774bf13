/*
 * List of links grouped by type, loaded from a per-language JSON file: the owning page or a
 * pull-to-refresh calls LoadingAsync, and tapping an entry opens its address in the browser.
 */
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.Localization;
using BelreMex.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Link
{
	/// <summary>
	/// リンクビュー
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LinkView : CustomListView
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LinkView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LinkView(Page parentPage)
		{
			InitializeComponent();

			// Pull-to-refresh reloads the list, stops the spinner, and shows a modal network error
			// on the parent page if loading failed.
			RefreshCommand = new Command(async () =>
			{
				bool isSuccess = await LoadingAsync();
				IsRefreshing = false;

				//エラーメッセージを表示
				if (!isSuccess) Functions.ModalErrorMessage(parentPage, Translate.Get("NetworkError"), Translate.Get("LoadingNetworkError"), isNextPage: false);
			});
		}

		/// <summary>
		/// リストロード
		/// </summary>
		public async Task<bool> LoadingAsync()
		{
			string url = App.WebRequest.GetUrl("data/json/link/" + App.User.Lang + ".json");
			string result = await App.WebRequest.GetAsync(url);
			// A response that cannot be deserialized makes the load report false and leaves the
			// current items in place.
			if (!Functions.DeserializeObject(result, out ObservableCollection<LinkItems>? linkCollection)) return false;

			//リンクを表示
			Device.BeginInvokeOnMainThread(() =>
			{
				// Items are sorted by Type, then SortOrder, and grouped by TypeName, so groups
				// appear in Type order.
				ItemsSource = linkCollection
				.OrderBy(p => p.Type).ThenBy(p => p.SortOrder).GroupBy(p => p.TypeName)
				 .Select(p => new ObservableGroupCollection<string, LinkItems>(p)).ToList();
				// The footer shows only when the file held no links.
				ListFooter.IsVisible = linkCollection.Count == 0;
			});

			IsRefreshing = false;
			return linkCollection != null;
		}

		/// <summary>
		/// リストアイテムがタップされた場合の処理
		/// </summary>
		private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			SelectedItem = null;

			Browser.OpenAsync(new Uri((e.Item as LinkItems).Link!));
		}
	}
}
