/*
 * Loads the guide list in Enter rather than on appearing. LoadingAsync only reports success, and
 * because AutoReload is false, the base page does not call it again. LoadingListAsync fetches the
 * JSON for App.User.Lang. If parsing succeeds it replaces the stored rows; otherwise it falls back
 * to stored rows in that language. It then shows the list sorted by SortOrder, or the error view
 * when no items are found.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.LocalStorage;
using BelreMex.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Guide
{
    /// <summary>
    /// 防災ガイド。一覧は guide.db3 に保存し、通信できない時はそれを表示する
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePage : BaseContentPage
    {
        public GuidePage()
        {
            InitializeComponent();
            AutoReload = false;
        }

        public override void Enter()
        {
            // The load runs on a worker thread, so every UI change in the loader goes through
            // BeginInvokeOnMainThread.
            Task.Run(async () => await LoadingListAsync());
        }

        protected override async Task<bool> LoadingAsync()
        {
            return true;
        }

        async Task<bool> LoadingListAsync()
        {
            Device.BeginInvokeOnMainThread(() => Content = Loading);
            var json = await App.WebRequest.GetAsync(App.WebRequest.GetUrl($"data/json/guide/{App.User.Lang}.json"), null, 5);
            List<GuideItems> items;
            using (var db = new DbGuide())
            {
                if (Functions.DeserializeObject(json, out items))
                {
                    db.Delete();
                    db.InsertAll(items);
                }
                else
                {
                    items = db.GetItems().Where(x => x.Language == App.User.Lang).ToList();
                }
            }
            var isSuccess = items.Count > 0;
            Device.BeginInvokeOnMainThread(() =>
            {
                List.ItemsSource = items.OrderBy(x => x.SortOrder).ToList();
                Content = isSuccess ? List : LoadingError;
            });
            return isSuccess;
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection first lets the same row be tapped again, even when the tap is
            // refused.
            List.SelectedItem = null;
            if (!App.Processing.RunPossible()) return;
            if (e.Item is GuideItems item)
            {
                var url = App.WebRequest.GetUrl($"data/html/guide/{item.Language}/{item.Id}.html");
                Navigation.PushAsync(new WebViewPage(item.Name, url, false, false, false), App.Animation);
            }
        }
    }
}
