/*
 * Shows a pull-to-refresh list of notices and tracks which ones are unread. LoadingAsync fetches
 * the notice JSON for the user's language, or falls back to the rows stored in DbNotice. On the
 * main thread it keeps only the notices published today, sorts them newest update first, copies
 * the unread flags from storage, and rewrites the stored table. Tapping a row opens the notice's
 * HTML in a WebViewPage. That page's callback re-reads storage and, on a first read, saves the
 * notice as read and raises Handler so the owner can react.
 */
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.LocalStorage;
using BelreMex.Localization;
using BelreMex.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Notice
{
    /// <summary>
    /// お知らせ一覧
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticeView : CustomListView
    {
        /// <summary>
        /// Raised only when a notice is first marked read; the sender is the current ItemsSource.
        /// </summary>
        private EventHandler Handler;

        public NoticeView(Page parentPage, EventHandler handler)
        {
            InitializeComponent();
            Handler = handler;

            // IsRefreshing is reset whether or not the load succeeded, so the spinner always
            // stops.
            RefreshCommand = new Command(async () =>
            {
                if (!await LoadingAsync())
                {
                    // ロード失敗時にメッセージを表示
                    Functions.ModalErrorMessage(parentPage, Translate.Get("NetworkError"), Translate.Get("LoadingNetworkError"), false);
                }

                // プルをリリースしたら非表示に
                IsRefreshing = false;
            });
        }

        /// <summary>
        /// 行タッチ時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection removes the highlight and lets the same row be tapped again.
            SelectedItem = null;

            var item = e.Item as NoticeItems;
            if (item != null)
            {
                // The tm parameter holds the current Unix time, so each request gets a distinct
                // URL and a cached copy is not served.
                var url = App.WebRequest.GetUrl(string.Format("data/html/notice/{0}/{1}.html?tm={2}", item.Language, item.Id, Functions.GetNowUnixTime()));
                Navigation.PushAsync(new WebViewPage(Translate.Get("Notice"), url, false, false, false, (obj, args) =>
                {
                    // 未読なら既読になったか確認してみる
                    NoticeItems localItem;
                    using (var dbNotice = new DbNotice())
                    {
                        // The flag is read again from storage, since the in-memory item may not
                        // match the state already saved.
                        localItem = dbNotice.GetItems().ToList().Where(x => x.Id == item.Id).FirstOrDefault();
                        item.IsUnread = (localItem == null || localItem.IsUnread);
                    }

                    // Only a first read saves and notifies; a notice already stored as read is
                    // left alone.
                    if (item.IsUnread)
                    {
                        // ローカルストレージに保存して未読解除
                        using (var dbNotice = new DbNotice())
                        {
                            item.IsUnread = false;
                            // Passes true when the notice has no stored row yet.
                            dbNotice.SaveItem(item, localItem == null);
                        }

                        Handler?.Invoke(ItemsSource, null);
                    }
                }), App.Animation);
            }
        }

        /// <summary>
        /// ロード
        /// </summary>
        public async Task<bool> LoadingAsync()
        {
            var json = await App.WebRequest.GetAsync(App.WebRequest.GetUrl("data/json/notice/" + App.User.Lang + ".json"), null, 5);

            // jsonをデシリアライズ
            if (!Functions.DeserializeObject(json, out List<NoticeItems> noticeList))
            {
                // 通信できない時は保存した一覧を表示 (無ければエラー)
                using (var dbNotice = new DbNotice())
                {
                    // The fallback keeps only the rows for the current language.
                    noticeList = dbNotice.GetItems().Where(x => x.Language == App.User.Lang).ToList();
                }
                // Returning false before any UI work leaves the previous list on screen and makes
                // RefreshCommand show the error.
                if (noticeList.Count == 0) return false;
            }

            // The list update is only queued here, so the method returns before the UI changes.
            // The date-only comparison is inclusive at both ends, so a notice whose PublishEnd is
            // today still appears.
            Device.BeginInvokeOnMainThread(() =>
            {
                // 表示可能件数のみ抽出、更新日でソート
                var noticeItems = noticeList.Where(x => x.PublishStart.Date <= DateTime.Now.Date && x.PublishEnd.Date >= DateTime.Now.Date).Select(x => x).OrderByDescending(x => x.UpdatedAt).ToList();

                // 未読件数を取得し、一覧を既読状態と共に保存
                using (var dbNotice = new DbNotice())
                {
                    var localItems = dbNotice.GetItems().ToList();
                    // Unread flags are merged for the whole fetched list, not just the visible
                    // notices, so read state survives the table rewrite below.
                    foreach (var item in noticeList)
                    {
                        var localItem = localItems.Where(x => x.Id == item.Id).FirstOrDefault();
                        // A notice counts as unread until its stored row is marked read.
                        item.IsUnread = (localItem == null || localItem.IsUnread);
                    }
                    // Deleting and then inserting replaces the stored table with exactly
                    // noticeList.
                    dbNotice.Delete();
                    dbNotice.InsertAll(noticeList);
                }

                // Setting null first makes the ListView drop its old items before it binds the new
                // list.
                ItemsSource = null;
                ItemsSource = noticeItems;

                // お知らせが0件だったらメッセージを表示
                ListFooter.IsVisible = noticeItems.Count == 0;
            });

            // True is also returned when the list came from storage rather than the network.
            return true;
        }
    }
}
