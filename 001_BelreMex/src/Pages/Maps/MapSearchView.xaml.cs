/*
 * A ListView that lists SearchItems grouped by GroupName and filters them by text. With empty or
 * whitespace text, all items are shown ordered by OrderId, then DistanceMeter. Otherwise only
 * items whose Text contains the input are shown, ordered by DistanceMeter.
 */
using BelreMex.Items;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Maps
{
    public partial class MapSearchView : ListView
    {
        public string Title { get; set; }
        public ObservableCollection<MapSearchItems> SearchItems { get; private set; }

        public MapSearchView()
        {
            InitializeComponent();
            IsGroupingEnabled = false;
        }
        public MapSearchView(string title, ObservableCollection<MapSearchItems> searchItems, bool isGroupingEnabled)
        {
            InitializeComponent();

            Title = title;
            SearchItems = searchItems;
            // Running the filter with empty text right away fills the list with every item.
            IsGroupingEnabled = isGroupingEnabled;

            //一旦全て表示させておく
            Handle_TextChanged(null, new TextChangedEventArgs("", ""));
        }

        /// <param name="sender">Sender.</param>
        /// <param name="e">TextChangedEventArgs</param>
        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Sorting happens before GroupBy, so groups appear in the order of their first
                // sorted item and keep that order inside each group.
                ItemsSource = SearchItems.OrderBy(p => p.OrderId).ThenBy(P => P.DistanceMeter).GroupBy(p => p.GroupName).Select(p => new ObservableGroupCollection<string, MapSearchItems>(p)).ToList();
            }
            else
            {
                // string.Contains is ordinal and case-sensitive, so "A" does not match "a".
                ItemsSource = SearchItems.OrderBy(p => p.DistanceMeter).Where(p => p.Text.Contains(e.NewTextValue)).GroupBy(p => p.GroupName).Select(p => new ObservableGroupCollection<string, MapSearchItems>(p)).ToList();
            }
        }
    }
}
