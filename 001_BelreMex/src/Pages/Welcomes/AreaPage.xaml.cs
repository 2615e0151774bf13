/*
 * Loads a list of areas for resident or non-resident users in the user's language, shows it as
 * expandable groups, and raises Selected when an area is tapped. The constructor that takes a type
 * shows the Loading view. LoadingAsync then fetches and parses the JSON, and ReBuildContents
 * groups the items and binds them to Body. Finally the page shows ScrolBody, or LoadingError if
 * parsing failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using BelreMex.Common;
using System.Collections.ObjectModel;
using BelreMex.Items;
using BelreMex.Views;
using BelreMex.Pages.Web;

namespace BelreMex.Pages.Welcomes
{
    public partial class AreaPage : BaseContentPage
    {
        /// <summary>
        /// Starts with an empty handler, so the event holds a delegate even with no subscribers.
        /// </summary>
        public event EventHandler<EventArgs> Selected = (b, c) => { };
        private ObservableCollection<AreaGroupItems> AreaGroupItems;
        private List<AreaItems> AreaItems = null;
        private int RegidentType;
        private bool IgnoreContentChanges = false;

        public AreaPage()
        {
            InitializeComponent();
        }
        public AreaPage(int regident_type) : this()
        {
            RegidentType = regident_type;
            Content = Loading;
        }
        void HeaderTapped(object sender, EventArgs args)
        {
            if (!App.Processing.RunPossible()) return;
            var button = sender as Button;
            var group = button.CommandParameter as AreaGroupItems;
            group.Expanded = !group.Expanded;
        }

        protected override async System.Threading.Tasks.Task<bool> LoadingAsync()
        {
            // Only 1 selects the resident list; any other value, 0 included, loads the
            // non-resident one.
            var type = RegidentType == 1 ? "resident" : "non_resident";
            var result = await App.WebRequest.GetAsync(App.WebRequest.GetUrl($"data/json/area/{App.User.Lang}/{type}.json", null), null, 5);
            if (!Functions.DeserializeObject(result, out List<AreaItems> areaItems))
            {
                Device.BeginInvokeOnMainThread(() => Content = LoadingError);
                return false;
            }
            AreaItems = areaItems;
            var isSuccess = ReBuildContents();
            Device.BeginInvokeOnMainThread(() => Content = isSuccess ? ScrolBody : LoadingError);
            return isSuccess;

        }

        bool ReBuildContents()
        {
            foreach (var p in AreaItems)
            {
                // Line breaks are removed before grouping, so group names that differ only by
                // newlines end up in one group.
                p.GroupName = p.GroupName.Replace(Environment.NewLine, "");
                p.Name = p.Name.Replace(Environment.NewLine, "");
            }

            // Sorting comes before grouping, so groups appear in the order of their first item's
            // GroupCode and items within a group follow Code.
            var groups = AreaItems.OrderBy(p => p.GroupCode).ThenBy(p => p.Code).GroupBy(p => p.GroupName).Select(p => new ObservableGroupCollection<string, AreaItems>(p)).ToList();
            var items = new ObservableCollection<AreaGroupItems>();
            foreach (var group in groups)
            {
                var groupItems = new AreaGroupItems(group.Key, false);
                for (int index = 0; index < group.Count; index++)
                {
                    groupItems.Add(group[index]);
                }
                items.Add(groupItems);
            }
            AreaGroupItems = items;
            Device.BeginInvokeOnMainThread(() =>
            {
                // The flag is true only while the items source is being assigned.
                IgnoreContentChanges = true;
                BindableLayout.SetItemsSource(Body, AreaGroupItems);
                IgnoreContentChanges = false;
            });
            return true;
        }

        void AreaCell_Clicked(object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            var cell = sender as AreaCell;
            if (cell != null)
            {
                // Handlers receive the tapped cell's bound area item as the sender and null event
                // args.
                Selected?.Invoke(cell.BindingContext, null);
            }
        }
    }
}
