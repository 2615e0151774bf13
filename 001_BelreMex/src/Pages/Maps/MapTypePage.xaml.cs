/*
 * A popup that lets the user pick a map type. The constructor stores the change callbacks and
 * highlights the button whose ClassId matches the current type. Tapping an inactive button raises
 * ChangeMap and moves the highlight to it, while the close handler raises Close and dismisses the
 * popup.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using System;
using Xamarin.Forms.GoogleMaps;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using BelreMex.Localization;
using BelreMex.Common;
using AiForms.Effects;

namespace BelreMex.Pages.Maps
{
    public partial class MapTypePage : PopupPage
    {
        /// <summary>
        /// Starts as an empty delegate, so raising Close works even with no subscribers.
        /// </summary>
        public event EventHandler Close = (b, c) => { };
        event EventHandler ChangeMap;
        event EventHandler ChangeLayer;

        public MapTypePage()
        {
            InitializeComponent();
        }
        public MapTypePage(MapType mapType, int isSelectMapType,EventHandler changeMap, EventHandler changeLayer)
        {
            InitializeComponent();
            ChangeMap = changeMap;
            ChangeLayer = changeLayer;

            foreach (MapTypeButton mapTypeButton in MapTypes.Children)
            {
                // Matches the enum name against ClassId, so MapType.Street activates the button
                // whose ClassId is "Street".
                mapTypeButton.IsActivate = mapTypeButton.ClassId.Equals(mapType.ToString());
            }
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            Close?.Invoke(this, e);

            // Pops only when a popup is open, avoiding a pop on an empty stack.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() => Navigation.PopPopupAsync(false));
            }
        }

        void Handle_Clicked_Map(object sender, System.EventArgs e)
        {
            var mapTypeButton = sender as MapTypeButton;
            // Tapping the already active button returns early, so ChangeMap fires only on a real
            // change.
            if (mapTypeButton == null || mapTypeButton.IsActivate)
            {
                return;
            }

            // The handler receives the button's ClassId string as its sender, not the button.
            ChangeMap?.Invoke(mapTypeButton.ClassId, null);

            foreach (MapTypeButton button in MapTypes.Children)
            {
                button.IsActivate = mapTypeButton == button;
            }
        }
    }
}
