/*
 * Shows a map search screen where a segmented control picks one of several search-result views,
 * and a text-filtered list draws on the first view's items. The constructor keeps the view array
 * and adds one segment per view in array order, so a segment index is also an array index. Taps
 * from the text list and from every result view go to one handler, which clears the selection and
 * re-raises them through ListItemTapped. Typing shows and filters the text list, and losing focus
 * with an empty box hides it.
 */
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapSearchPage : BaseContentPage
    {
        /// <summary>
        /// Starts with an empty handler, so raising the event never hits a null delegate even when
        /// nothing has subscribed.
        /// </summary>
        public event EventHandler<ItemTappedEventArgs> ListItemTapped = (b, c) => { };

        /// <summary>
        /// Holds the first view's items only, and the text filter always searches this collection.
        /// </summary>
        ObservableCollection<MapSearchItems> SearchItems;

        MapSearchView[] MapSearchViewList = null;

        /// <summary>
        /// 選択中のセグメントのView
        /// </summary>
        MapSearchView CurrentView;


        public MapSearchPage()
        {
            InitializeComponent();
            AutoReload = false;
        }



        public MapSearchPage(MapSearchView[] mapSearchViewList)
        {
            InitializeComponent();
            AutoReload = false;

            if (DesignMode.IsDesignModeEnabled)
            {
                return;
            }
            else
            {
                //冒頭表示(TextSearchView)
                SearchItems = mapSearchViewList[0].SearchItems;


                TextSearchView.ItemsSource = this.SearchItems;
                TextSearchView.ItemTapped += TextSearchView_Tapped;

                MapSearchViewList = mapSearchViewList;

                //検索結果のビューをセグメント
                SegControl.Children.Clear();
                foreach (var mapSearchView in mapSearchViewList)
                {
                    SegControl.Children.Add(
                        new SegmentedControlOption()
                        {
                            Text = mapSearchView.Title,
                        }
                    );
                    // Subscribers to ListItemTapped get taps from whichever list raised them,
                    // because both sources share one handler.
                    mapSearchView.ItemTapped += TextSearchView_Tapped;
                }
                // 選択中 (最初) のタブの一覧を表示する
                Handle_ValueChanged(SegControl, new SegmentSelectEventArgs { NewValue = SegControl.SelectedSegment });
            }
        }


        //テキストリストのタップ処理
        void TextSearchView_Tapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            // Clearing SelectedItem first removes the row highlight before the tap is passed on.
            ListItemTapped?.Invoke(sender, e);
        }

        void Close_ControlChild(object sender, EventArgs e)
        {
            // Removes the sender from Layout when it is a View; for any other sender, `as` gives
            // null.
            Layout.Children.Remove(sender as View);
        }


        protected override async Task<bool> LoadingAsync()
        {
            // Always reports success, since no loading work is done here.
            return await Task.FromResult(true);
        }

        void Handle_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(this.Search.Text))
            {
                this.Search.Text = "";
                this.TextSearchView.IsVisible = false;
            }
        }

        void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The list is visible only while the text has a non-whitespace character, so "  "
            // hides it.
            this.TextSearchView.IsVisible = !string.IsNullOrWhiteSpace(e.NewTextValue);

            if (!this.TextSearchView.IsVisible)
            {
                return;
            }
            else if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                this.TextSearchView.ItemsSource = SearchItems;
            }
            else
            {
                // Contains is ordinal and case-sensitive, so "Park" does not match "park". The
                // filter is a lazy query that runs again each time the list enumerates it.
                this.TextSearchView.ItemsSource = this.SearchItems.Where(x => x.SearchWord.Contains(e.NewTextValue));
            }
        }

        void Handle_ValueChanged(object sender, SegmentSelectEventArgs e)
        {
            // Works because segments were added in the same order as MapSearchViewList, so segment
            // 2 shows mapSearchViewList[2].
            CurrentView = MapSearchViewList[SegControl.SelectedSegment];
            SegContent.Content = CurrentView;
        }
    }
}
