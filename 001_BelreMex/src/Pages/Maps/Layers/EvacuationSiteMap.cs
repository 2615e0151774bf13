/*
 * Draws wide-area evacuation sites as clickable polygons. The constructor reads the polygon
 * geometry and the site list for the user's language from downloaded files. LoadAndRefresh then
 * builds polygons from that geometry on the main thread, pairs each one with a site by code, and
 * re-tags matched polygons with their site so that a click opens the site's page. Clear removes
 * the layer's pins and polygons from the map.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelreMex.Common;
using BelreMex.Items;
using BelreMex.Localization;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Color = Xamarin.Forms.Color;

namespace BelreMex.Pages.Maps.Layers
{
	//--------------------------------------------------
	// 広域避難場所レイヤー
	//--------------------------------------------------
	public class EvacuationSiteMap : AbstructLayer
	{
		private GeometryArea.Feature[] AreaFeatures;

		private List<EvacuationSiteItems> EvacuationSites;

		public EvacuationSiteMap()
		{
			MapToggleItems.Add("9", new MapPinItems(9, Translate.Get("ShelterClass9"), "", 0, "ic_map_shelter9", Color.Transparent, true, true, null));

			// Both files must deserialize before either field is set, so a failed read leaves both
			// AreaFeatures and EvacuationSites null.
			if (!Functions.DeserializeObject(Functions.GetDownloadFile("EvacuationSite", "polygon.geojson"), out GeometryArea areas))
			{
				return;
			}
			
			if (!Functions.DeserializeObject(Functions.GetDownloadFile("EvacuationSite", $"{App.User.Lang}.json"), out List<EvacuationSiteItems> sites))
			{
				return;
			}

			AreaFeatures = areas.Features;

			EvacuationSites = sites;
		}

		protected override void Initialize(CancellationToken token)
		{
			Task.Run(LoadAndRefresh);
		}

		protected override async Task<bool> LoadAndRefresh()
		{
			// Polygon building and tagging run on the main thread because they change map
			// elements.
			Device.BeginInvokeOnMainThread(delegate
			{
				MapUtility.Builder(MapPolygons, AreaFeatures, Handle_Clicked_Area, Handle_Clicked_Area);

				foreach (var poly in MapPolygons)
				{
					var feature = poly.Tag as GeometryArea.Feature;
					// Sites are matched on the feature's Code, and only the first match is used.
					var siteItem = EvacuationSites.Where(x => x.Code == feature.Properties.Code).FirstOrDefault();

					if (siteItem != null)
					{
						// The site's stored position is taken from the polygon's center.
						siteItem.Latitude = poly.Center.Latitude;
						siteItem.Longitude = poly.Center.Longitude;
						// Group "9" ties matched polygons to the single toggle entry added in the
						// constructor.
						poly.Group = "9";
						// Replacing the feature Tag with the site item is what lets
						// Handle_Clicked_Area find an EvacuationSiteItems. Unmatched polygons keep
						// their feature Tag, so clicking them opens nothing.
						poly.Tag = siteItem;
					}
				}

				// The camera-idle handler is called directly, with null arguments, once all
				// polygons are tagged.
				OnCameraIdled(null, null);
			});

			return true;
		}

		private void Handle_Clicked_Area(object sender, System.EventArgs e)
		{
			// Clicks are ignored whenever App.Processing.RunPossible() returns false.
			if (!App.Processing.RunPossible()) return;

			var polygon = sender as Polygon;

			if (polygon != null)
			{
				var item = polygon.Tag as EvacuationSiteItems;

				if (item != null)
				{
					Page.Navigation.PushModalAsync(new NavigationPage(new EvacuationSitePage {BindingContext = item})
					{
						BarBackgroundColor = Constants.ThemeColor,
						BarTextColor = Constants.ThemeTitleColor
					}, App.Animation);
				}
			}
		}

		protected override void Clear()
		{
			MapUtility.RemoveMapElements(Map, MapPins, MapPolygons);
		}
	}
}
