/*
 * Popup listing legend entries sorted by Id in ascending or descending order, with each row a
 * MapLegendCell wired to the caller's toggled handler. Closing raises Close with this page as
 * sender before popping the top popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using BelreMex.Items;
using Xamarin.Forms;

namespace BelreMex.Pages.Maps
{
    /// <summary>
    /// 凡例。項目ごとのスイッチで表示を切り替え、閉じると Close を通知する
    /// </summary>
    public partial class MapLegendPage : PopupPage
    {
        public enum Order { Ascending, Descending }

        public event EventHandler Close = (b, c) => { };

        /// <param name="toggled">スイッチを切り替えた時 (送り手は Switch、ClassId は項目の Id)</param>
        public MapLegendPage(string title, List<MapPinItems> items, Order order, EventHandler<ToggledEventArgs> toggled)
        {
            InitializeComponent();
            TitleLabel.Text = title;
            // Every cell the template builds gets the handler; a null toggled leaves the cells
            // unwired.
            List.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new MapLegendCell();
                if (toggled != null) cell.Toggled += toggled;
                return cell;
            });
            // Sorting produces a new list, so the caller's items keep their order. Order here is
            // the page's own enum, not MapPinItems.Order.
            List.ItemsSource = order == Order.Ascending ? items.OrderBy(x => x.Id).ToList() : items.OrderByDescending(x => x.Id).ToList();
        }

        void Handle_Close_Clicked(object sender, EventArgs e)
        {
            Close?.Invoke(this, e);
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() => Navigation.PopPopupAsync(false));
            }
        }
    }
}
