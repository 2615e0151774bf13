/*
 * Loads the puzzle list once, since AutoReload is false, from the per-language JSON. It rewrites
 * each image path to a CDN URL, copies the three Clear flags from stored rows with the same Id,
 * and replaces the stored rows with the merged list. If parsing fails, the stored rows are shown
 * instead. Show builds one PuzzleButton per item on the main thread, or shows the error view when
 * the list is empty. The info page receives Refresh, which rereads the stored rows so new stars
 * appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.LocalStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Puzzle
{
    /// <summary>
    /// パズル一覧。一覧はサーバーから取得し、クリアした星と共に puzzle.db3 に保存する
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuzzleListPage : BaseContentPage
    {
        public PuzzleListPage()
        {
            InitializeComponent();
            AutoReload = false;
            Content = Loading;
        }

        protected override async Task<bool> LoadingAsync()
        {
            var json = await App.WebRequest.GetAsync(App.WebRequest.GetUrl($"data/json/puzzle/{App.User.Lang}.json"), null, 5);
            List<PuzzleItems> items;
            using (var db = new DbPuzzle())
            {
                // Stored rows are read before the merge, because the delete below would otherwise
                // lose the earned stars.
                var saved = db.GetItems().ToList();
                if (Functions.DeserializeObject(json, out items))
                {
                    foreach (var item in items)
                    {
                        // Only freshly parsed items are rewritten; stored rows already hold the
                        // CDN URL, so the fallback path leaves them as they are.
                        item.ImageSource = App.WebRequest.GetCDNUrl(item.ImageSource);
                        // クリアした星は端末に残す
                        var old = saved.FirstOrDefault(x => x.Id == item.Id);
                        if (old != null)
                        {
                            item.Clear04 = old.Clear04;
                            item.Clear16 = old.Clear16;
                            item.Clear64 = old.Clear64;
                        }
                    }
                    db.Delete();
                    db.InsertAll(items);
                }
                else
                {
                    items = saved;
                }
            }
            Device.BeginInvokeOnMainThread(() => Show(items));
            return items.Count > 0;
        }

        void Show(List<PuzzleItems> items)
        {
            // Clearing first keeps Refresh from adding a second set of buttons.
            Buttons.Children.Clear();
            foreach (var item in items)
            {
                var button = new PuzzleButton { BindingContext = item, Icon = item.ImageSource, Margin = new Thickness(0, 0, 0, 10) };
                button.Clicked += Handle_Clicked;
                Buttons.Children.Add(button);
            }
            Content = items.Count > 0 ? List : LoadingError;
        }

        /// <summary>
        /// パズルを終えた後に保存された星を表示し直す
        /// </summary>
        void Refresh(object sender, EventArgs e)
        {
            using (var db = new DbPuzzle())
            {
                var items = db.GetItems().ToList();
                Device.BeginInvokeOnMainThread(() => Show(items));
            }
        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            // The item comes back from the BindingContext that Show set on the button.
            var item = (PuzzleItems)((View)sender).BindingContext;
            Navigation.PushAsync(new PuzzleInfoPage(Refresh) { BindingContext = item }, App.Animation);
        }
    }
}
