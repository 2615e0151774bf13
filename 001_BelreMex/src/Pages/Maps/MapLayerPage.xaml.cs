/*
 * Lists layer items in a popup. A tap raises Changed with the tapped item as sender and then
 * closes. Closing pops the top popup without animation, and only when the popup stack is
 * non-empty.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using BelreMex.Items;
using Xamarin.Forms;

namespace BelreMex.Pages.Maps
{
    /// <summary>
    /// ハザードマップのレイヤー選択。選ぶと Changed (送り手は MapLayerItems) を通知して閉じる
    /// </summary>
    public partial class MapLayerPage : PopupPage
    {
        /// <summary>
        /// Starts with an empty handler, so raising the event never fails for lack of subscribers.
        /// </summary>
        public event EventHandler Changed = (b, c) => { };

        public MapLayerPage(List<MapLayerItems> items)
        {
            InitializeComponent();
            List.ItemsSource = items;
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            // The selection is cleared only after the processing check, so a refused tap leaves
            // the row selected.
            List.SelectedItem = null;
            Changed?.Invoke(e.Item, EventArgs.Empty);
            Close();
        }

        void Handle_Close_Clicked(object sender, EventArgs e)
        {
            Close();
        }

        void Close()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() => Navigation.PopPopupAsync(false));
            }
        }
    }
}
