/*
 * Tests the disaster map: distance maths and its text, GeoJSON areas turned into polygons, hazard
 * tile cutting and scaling, and the live map page with pins, legend, layers, map types, offline
 * mode and search. OpenMap launches a registered app, taps the Home tile for the map and waits for
 * a camera; MapOf and Shown find views and pages on the main loop, and Move sets the camera. Pins,
 * polygons and tile layers change after camera moves, so they are polled until they match.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Android.Graphics;
using BelreMex.Common;
using BelreMex.Pages.Home;
using BelreMex.Pages.Maps;
using BelreMex.Services;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Map = Xamarin.Forms.GoogleMaps.Map;

namespace BelreMex.Tests
{
    public class MapTests
    {
        /// <summary>
        /// The last page of type T in Screen.Shown, or null when none is shown, so a closed page
        /// can be awaited by checking for null.
        /// </summary>
        internal static T Shown<T>() where T : Page => MainLoop.Invoke(() => Screen.Shown.OfType<T>().LastOrDefault());

        // A registered app with the disaster map opened from its Home tile.
        internal static BousaiMapPage OpenMap()
        {
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var tile = MainLoop.Invoke(() => Device.Find<HomeButton>(app.MainPage, b => b.TriggerParam == typeof(BousaiMapPage).FullName));
            Device.TapView(tile, () => Shown<BousaiMapPage>() != null, "the map did not open");
            var page = Shown<BousaiMapPage>();
            // The map has no camera position until it is ready, and tests move it only after this.
            Device.WaitFor(() => MapOf(page).CameraPosition != null, "the map has no camera");
            return page;
        }

        internal static BaseMapView MapOf(Page page) => MainLoop.Invoke(() => Device.Find<BaseMapView>(page));

        internal static void Move(Map map, double lat, double lng, double zoom) =>
            MainLoop.Invoke(() => map.MoveCamera(CameraUpdateFactory.NewPositionZoom(new Position(lat, lng), zoom)));

        [Fact]
        public void DistanceAndItsText()
        {
            Assert.Equal(27302, GeoMath.GetDistance(35.681236, 139.767125, 35.465798, 139.622314), 0);
            // 849.6 m rounds to 850m, while 999.6 m is shown as 1.0km, in kilometres with one
            // decimal.
            Assert.Equal("850m", GeoMath.GetDistance4Text(849.6));
            Assert.Equal("1.0km", GeoMath.GetDistance4Text(999.6));
        }

        [Fact]
        public void GeoJsonPolygonsBecomeClickableMapPolygons()
        {
            Assert.True(Functions.DeserializeObject(@"{""features"":[
                {""properties"":{""code"":7},""geometry"":{""coordinates"":[[[139.0,35.0],[139.2,35.0],[139.2,35.4],[139.0,35.0]]]}},
                {""properties"":{""code"":7},""geometry"":{""coordinates"":[[[1,2],[3,2],[3,4],[1,2]]]}}]}", out GeometryArea area));
            var queue = new ConcurrentQueue<Polygon>();
            object clicked = null;
            MapUtility.Builder(queue, area.Features, (s, e) => clicked = s, null);

            var first = queue.First();
            // The first position reads back as latitude 35.0, longitude 139.0, the GeoJSON pair
            // swapped.
            Assert.Equal(new[] { 35.0, 139.0 }, new[] { first.Positions[0].Latitude, first.Positions[0].Longitude });
            // The center latitude is the mean of the three distinct ring points, (35.0 + 35.0 +
            // 35.4) / 3 ≈ 35.1333, without the closing repeat.
            Assert.Equal(35.4 / 3 + 70.0 / 3, first.Center.Latitude, 9);
            Assert.Same(area.Features[0], first.Tag);
            Assert.True(first.IsToggled && first.IsClickable && first.Group != null);
            // Both features share code 7 yet get distinct keys.
            Assert.Equal(2, queue.Select(p => p.Key).Distinct().Count());
            // SendTap raises the click handler with the polygon itself as sender.
            first.SendTap();
            Assert.Same(first, clicked);
        }

        [Fact]
        public void HazardTilesAreCutFromTheirParentAndScaled()
        {
            Device.Start();
            var tile = Bitmap.CreateBitmap(256, 256, Bitmap.Config.Argb8888);
            var canvas = new Canvas(tile);
            // the top-right quarter red, the rest black
            canvas.DrawRoundRect(new RectF(128, 0, 256, 128), 0, 0, new Paint { Color = new Android.Graphics.Color(255, 0, 0, 255) });
            var png = new MemoryStream();
            tile.Compress(Bitmap.CompressFormat.Png, 100, png);
            var service = DependencyService.Get<ITileMap>();

            // The asserts show these arguments select the red top-right quarter and scale it from
            // 128 px to 512 px.
            var part = SkiaSharp.SKBitmap.Decode(service.ClipImage(new MemoryStream(png.ToArray()), 2, 1, 0, 512));
            var whole = SkiaSharp.SKBitmap.Decode(service.Make(new MemoryStream(png.ToArray()), 512));
            Assert.Equal((512, 512, 512), (part.Width, part.Height, whole.Width));
            Assert.Equal(new byte[] { 255, 255 }, new[] { part.GetPixel(5, 5).Red, part.GetPixel(506, 506).Red });
            // Make scales the whole 256 px tile to 512, so red now covers x 256 to 512 and y 0 to
            // 256: (400,10) is red, (10,10) and (400,400) are black.
            Assert.Equal(new byte[] { 255, 0, 0 }, new[] { whole.GetPixel(400, 10).Red, whole.GetPixel(10, 10).Red, whole.GetPixel(400, 400).Red });
            // Bytes that do not decode as an image give null.
            Assert.Null(service.Make(new MemoryStream(new byte[] { 1, 2, 3 }), 512));
        }

        [Fact]
        public void PinsShowZoomedInAndInViewAndTheLegendHidesAClass()
        {
            using var server = new Server();
            var page = OpenMap();
            var map = MapOf(page);
            var alert = MainLoop.Invoke(() => Device.Find<Frame>(page, f => f.StyleId == "Alert"));
            Move(map, 35.447, 139.644, 13);
            // At zoom 13 the hint shows, two area polygons are drawn and no pins.
            Device.WaitFor(() => alert.IsVisible && map.CameraPosition.Zoom == 13 && map.Polygons.Count == 2, "no zoom hint and areas at 13");
            Assert.Empty(map.Pins);

            Move(map, 35.447, 139.644, 15);
            // At 15 the hint hides and one pin appears, while only one polygon stays.
            Device.WaitFor(() => !alert.IsVisible && map.Pins.Count == 1, "no pin at 15");
            Assert.Equal("Belre Central Elementary School", map.Pins[0].Label);
            Assert.Single(map.Polygons);

            var legend = MainLoop.Invoke(() => Device.Find<MapViewButton>(page, b => b.StyleId == "Legend"));
            Device.TapView(legend, () => Shown<MapLegendPage>() != null, "no legend");
            var rows = MainLoop.Invoke(() => ((ITemplatedItemsView<Cell>)Device.Find<ListView>(Shown<MapLegendPage>())).TemplatedItems.ToList());
            // The switch with ClassId "1" controls that class; turning it off and closing the
            // legend removes the pin but keeps the polygon.
            var toggle = MainLoop.Invoke(() => rows.Select(r => Device.Find<Switch>(((ViewCell)r).View)).First(t => t.ClassId == "1"));
            MainLoop.Invoke(() => toggle.IsToggled = false);
            var close = MainLoop.Invoke(() => Device.Find<Button>(Shown<MapLegendPage>()));
            Device.Tap(close, () => Shown<MapLegendPage>() == null);
            Device.WaitFor(() => map.Pins.Count == 0, "class 1 still shown");
            Assert.Single(map.Polygons);
        }

        [Fact]
        public void HazardLayerMapTypeAndOfflineChangeTheMap()
        {
            using var server = new Server();
            var page = OpenMap();
            var map = MapOf(page);
            Move(map, 35.447, 139.644, 17);
            var hazard = MainLoop.Invoke(() => Device.Find<MapViewButton>(page, b => b.StyleId == "Hazard"));
            Device.TapView(hazard, () => Shown<MapLayerPage>() != null, "no layer list");
            var list = MainLoop.Invoke(() => Device.Find<ListView>(Shown<MapLayerPage>()));
            // Tapping the first layer row adds one hazard tile layer, tagged HAZARD_FLOOD at
            // ZIndex 20.
            Device.Touch(() => list.NotifyRowTapped(0, null), () => map.TileLayers.Count == 1, "no hazard layer");
            Device.WaitFor(() => map.TileLayers[0].Loaded > 0, "no hazard tiles");
            Assert.Equal(("HAZARD_FLOOD", 20), ((string)map.TileLayers[0].Tag, map.TileLayers[0].ZIndex));
            var sheet = MainLoop.Invoke(() => Device.Find<HazardSheetView>(page));
            // Tapping the sheet's clickable view closes the sheet and removes the hazard layer.
            Device.TapView(MainLoop.Invoke(() => Device.Find<ClickableView>(sheet)), () => Device.Find<HazardSheetView>(page) == null, "the sheet stayed");
            Assert.Empty(map.TileLayers);

            var layers = MainLoop.Invoke(() => page.ToolbarItems.First(t => t.StyleId == "MapLayer"));
            Device.Touch(((IMenuItemController)layers).Activate, () => Shown<MapTypePage>() != null, "no map types");
            var aerial = MainLoop.Invoke(() => Device.Find<MapTypeButton>(Shown<MapTypePage>(), b => b.ClassId == "Satellite"));
            Device.TapView(aerial, () => map.MapType == MapType.Satellite, "the type did not change");
            // The chosen type is also stored in App.User.MapTypeBousai.
            Assert.Equal((int)MapType.Satellite, App.User.MapTypeBousai);

            var segments = MainLoop.Invoke(() => Device.Find<SegmentedControl>(page));
            // Segment 1 switches to the offline map: an OFFLINE_MAP tile layer, no base map type
            // and MaxZoom 15, so the camera at 17 is pulled back to 15.
            MainLoop.Invoke(() => segments.SelectedSegment = 1);
            Assert.Equal(("OFFLINE_MAP", 15.0, MapType.None), ((string)map.TileLayers[0].Tag, map.MaxZoom, map.MapType));
            Device.WaitFor(() => map.CameraPosition.Zoom == 15, "the zoom is not capped");
            Move(map, 35.445, 139.645, 13);
            // At zoom 13 this view loads 9 offline tiles.
            Device.WaitFor(() => map.TileLayers[0].Loaded == 9, "no offline tiles");
            MainLoop.Invoke(() => segments.SelectedSegment = 0);
            // Back on segment 0 the offline layer goes and the Satellite type chosen earlier
            // returns.
            Assert.Equal((0, MapType.Satellite), (map.TileLayers.Count, map.MapType));
        }

        [Fact]
        public void SearchFiltersByTypedTextAndMovesTheMap()
        {
            using var server = new Server();
            var page = OpenMap();
            var map = MapOf(page);
            var search = MainLoop.Invoke(() => page.ToolbarItems.First(t => t.StyleId == "Search"));
            Device.Touch(((IMenuItemController)search).Activate, () => Shown<MapSearchPage>() != null, "no search");
            var searchPage = Shown<MapSearchPage>();
            var text = MainLoop.Invoke(() => Device.Find<MapSearchView>(searchPage, v => v.StyleId == "TextSearchView"));
            var bar = MainLoop.Invoke(() => (SearchBar)NavigationPage.GetTitleView(searchPage));
            Assert.Equal(7, MainLoop.Invoke(() => ((MapSearchView)Device.Find<ContentView>(searchPage, c => c.StyleId == "SegContent").Content).SearchItems.Count));

            MainLoop.Invoke(() => bar.Text = "Harbor");
            var found = MainLoop.Invoke(() => text.ItemsSource.Cast<Items.MapSearchItems>().Select(i => i.Text).ToList());
            // "Riverside Sports Ground" matches "Harbor" though its text does not contain it, so
            // matching is not limited to the shown text.
            Assert.Equal(new[] { "Harbor Tower", "Riverside Sports Ground" }, found);
            MainLoop.Invoke(() => bar.Text = "Tower");
            // Row 0 of the "Tower" results closes the search page and moves the camera to latitude
            // 35.412 at zoom 15.
            MainLoop.Invoke(() => text.NotifyRowTapped(0, null));
            Device.WaitFor(() => Shown<MapSearchPage>() == null && map.CameraPosition.Target.Latitude == 35.412, "the map did not move");
            Assert.Equal(15, map.CameraPosition.Zoom);
        }
    }
}
