/*
 * Shows evacuation shelters as map pins. The constructor reads the shelter list for the user's
 * language from a downloaded JSON file and queues one pin per shelter, grouped by classification
 * so that each pin matches one of the four toggle entries. Initialize hooks pin clicks and starts
 * a marker refresh, and a tapped pin opens an information page for the shelter held in its Tag.
 * Clear removes the queued pins and unhooks the click handler, undoing what Initialize set up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelreMex.Common;
using BelreMex.Converter;
using BelreMex.Items;
using BelreMex.Localization;
using BelreMex.Resx;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Color = Xamarin.Forms.Color;

namespace BelreMex.Pages.Maps.Layers
{
	//--------------------------------------------------
	// 防災マップレイヤー
	//--------------------------------------------------
	public class BousaiMap : AbstructLayer
	{
		private BousaiMapPage MapPage => (BousaiMapPage) Page;

		public List<ShelterItems> DrawItems { get; private set; }

		public BousaiMap()
		{
			DrawLimitZoomLevel = 13;

			// The keys "1" to "4" must match the Group strings given to shelter pins below, since
			// a pin's Group is its Classification as text.
			MapToggleItems.Add("1", new MapPinItems(1, Translate.Get("ShelterClass1"), "", 0, "ic_map_shelter1", Color.Transparent, true, true, null));
			MapToggleItems.Add("2", new MapPinItems(2, Translate.Get("ShelterClass2"), "", 0, "ic_map_shelter2", Color.Transparent, true, true, null));
			MapToggleItems.Add("3", new MapPinItems(3, Translate.Get("ShelterClass3"), "", 0, "ic_map_shelter3", Color.Transparent, true, true, null));
			MapToggleItems.Add("4", new MapPinItems(4, Translate.Get("ShelterClass4"), "", 0, "ic_map_shelter4", Color.Transparent, true, true, null));

			// If the file cannot be deserialized, no pins are queued and DrawItems stays null.
			if (Functions.DeserializeObject(Functions.GetDownloadFile("EvacuationShelters", $"{App.User.Lang}.json"), out List<ShelterItems> shelters))
			{
				DrawItems = shelters;

				foreach (var shelter in DrawItems)
				{
					var pin = new Pin
					{
						Type = PinType.Place,
						Label = shelter.ShelterName,
						Address = shelter.Address,
						Position = new Position(shelter.Latitude, shelter.Longitude),
						Icon = BitmapDescriptorFactory.FromPath(ImageResourceConverter.Convert(string.Format("ic_map_shelter{0}", shelter.Classification), null, null)),
						Anchor = new Point(0.5, 0.5),
						ZIndex = 10 - shelter.Classification,
						Group = shelter.Classification.ToString(),
						Tag = shelter,
						IsVisible = true
					};

					MapPins.Enqueue(pin);
				}
			}
		}

		protected override void Initialize(CancellationToken token)
		{
			Map.PinClicked += Map_PinClicked;

			OnMarkerRefresh(null, null);

			Task.Run(LoadAndRefresh);
		}

		public override void ShowSearch()
		{
		}

		public override void ShowLegend()
		{
		}

		private void Map_PinClicked(object sender, PinClickedEventArgs e)
		{
			// Marking the click handled and clearing the selection keeps the map's default pin
			// selection from being used, so only the modal page appears.
			e.Handled = true;
			Map.SelectedPin = null;

			// Only pins tagged with a ShelterItems open the page, and the tapped shelter becomes
			// the page's BindingContext.
			if (e.Pin.Tag is ShelterItems shelter)
			{
				Page.Navigation.PushModalAsync(new NavigationPage(new ShelterInformationPage {BindingContext = shelter})
				{
					BarBackgroundColor = Constants.ThemeColor,
					BarTextColor = Constants.ThemeTitleColor
				}, App.Animation);
			}
		}

		public async Task<bool> Refresh()
		{
			return true;
		}

		protected override async Task<bool> LoadAndRefresh()
		{
			return true;
		}

		protected override void Clear()
		{
			foreach (var pin in MapPins)
			{
				// The Contains check skips pins that were queued but never added to the map.
				if (Map.Pins.Contains(pin))
				{
					Map.Pins.Remove(pin);
				}
			}

			// This unhooks the handler added in Initialize, so the two calls must stay paired to
			// avoid duplicate click handling.
			Map.PinClicked -= Map_PinClicked;
		}
	}
}
