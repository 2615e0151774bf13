/*
 * Checks routing to shelters in several ways. It tests how the Directions client parses walking
 * and driving replies, and that the shelter and area pages open from the map. It covers the route
 * page's alert, polylines, travel-mode switch and step list, and the straight-line fallback or
 * failure toast when there is no route or no position. It also checks the prompt for the location
 * service and the compass arrow. Helpers from MapTests open and move the map, while OpenShelter
 * and Goto chain from a pin to the shelter page and on to the route page through its rounded
 * button.
 */
using System.Linq;
using Android.Runtime;
using BelreMex.Common;
using BelreMex.Localization;
using BelreMex.Pages.Components;
using BelreMex.Pages.Maps;
using BelreMex.Pages.Maps.Layers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static BelreMex.Tests.MapTests;

namespace BelreMex.Tests
{
    public class RouteTests
    {
        static Label Text(Page page, string name) => MainLoop.Invoke(() => Device.Find<Label>(page, l => l.StyleId == name));

        // The map zoomed in on the first shelter, whose pin is tapped.
        static ShelterInformationPage OpenShelter(BousaiMapPage page)
        {
            var map = MapOf(page);
            // At zoom 15 on these coordinates, exactly one shelter pin comes into view, and the
            // test waits for that single pin.
            Move(map, 35.447, 139.644, 15);
            Device.WaitFor(() => map.Pins.Count == 1, "no pin");
            // Device.Touch sends the pin click and then waits until a shelter information page is
            // shown.
            Device.Touch(() => map.SendPinClicked(map.Pins[0]), () => Shown<ShelterInformationPage>() != null, "no shelter page");
            return Shown<ShelterInformationPage>();
        }

        static RouteNavigationPage Goto(Page detail)
        {
            Device.Tap(MainLoop.Invoke(() => Device.Find<CornerRoundButton>(detail)), () => Shown<RouteNavigationPage>() != null);
            return Shown<RouteNavigationPage>();
        }

        [Fact]
        public void RouteJsonIsMappedIntoDirectionItems()
        {
            using var server = new Server();
            Device.Start();
            // Waits for the push-setting change to finish before any route is requested.
            App.User.ChangePushSetting("en", true, true, false).Wait();
            // The first argument is 0 for this walking route and 1 for the driving one below; the
            // rest are the start and target coordinates.
            var walk = Directions.Core.Route(0, 35.445, 139.645, 35.447, 139.644).Result;
            var leg = walk.Routes[0].Legs[0];
            Assert.Equal(("313 m", "4 min", 35.447), (leg.Distance.Text, leg.Duration.Text, walk.Routes[0].Bounds.Northeast.Latitude));
            Assert.Equal(new[] { "Head west", "Turn right" }, leg.Steps.Select(s => s.SourceText));
            // Positions hold the route's path as points: three here, running from the start's
            // longitude to the target's.
            Assert.Equal(new[] { 139.645, 139.644, 139.644 }, walk.Positions.Select(p => p.Longitude));

            var drive = Directions.Core.Route(1, 35.445, 139.645, 35.447, 139.644).Result.Routes[0].Legs[0];
            Assert.Equal(("1 min", "Head north"), (drive.Duration.Text, drive.Steps[0].SourceText));
            // A latitude of 91 is out of range, and Route returns null for it.
            Assert.Null(Directions.Core.Route(0, 91, 0, 35.447, 139.644).Result);
        }

        [Fact]
        public void PinAndAreaOpenTheirDetails()
        {
            using var server = new Server();
            var page = OpenMap();
            var info = OpenShelter(page);
            var shown = new System.Collections.Generic.List<string>();
            // Find is used only as a walk: the predicate records each view's label text or file
            // image name and returns false, so every view is visited.
            MainLoop.Invoke(() => Device.Find<View>(info, v => { shown.Add((v as Label)?.Text ?? ((v as Image)?.Source as FileImageSource)?.File); return false; }));
            Assert.Equal(new[] { "Designated shelter", "ic_shelter_ok", "ic_shelter_ok", "ic_shelter_ng", "Designated evacuation shelter" },
                new[] { 0, 1, 3, 5, 8 }.Select(i => shown.Where(t => t != null).ElementAt(i)));
            var close = MainLoop.Invoke(() => info.ToolbarItems.Single());
            Device.Touch(((IMenuItemController)close).Activate, () => Shown<ShelterInformationPage>() == null, "the page stayed");

            var map = MapOf(page);
            // The map holds a single polygon, and tapping it opens the evacuation area page with
            // the ward's name.
            Device.Touch(() => map.Polygons.Single().SendTap(), () => Shown<EvacuationSitePage>() != null, "no area page");
            Assert.NotNull(MainLoop.Invoke(() => Device.Find<Label>(Shown<EvacuationSitePage>(), l => l.Text == "Belre Central Ward")));
        }

        [Fact]
        public void GotoShowsTheRouteAndRoutesAgainForCarsAndMovesToASteps()
        {
            using var server = new Server();
            var route = Goto(OpenShelter(OpenMap()));
            // An alert with the route notice comes first, and then the loading popup must close.
            Assert.Equal(Translate.Get("RouteAlert"), Device.WaitDialog().Message);
            Device.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0, "the loading popup stayed");
            Assert.Equal(("313 m", "4 min"), MainLoop.Invoke(() => (Text(route, "DistanceRoute").Text, Text(route, "ArrivalTime").Text)));
            var map = MapOf(route);
            // The second polyline has the route's 3 positions, the same count the parsing test
            // saw.
            Assert.Equal(new[] { 9, 3 }, map.Polylines.Select(l => l.Positions.Count));

            // Selecting segment 1 switches to driving, and the arrival label changes to the
            // driving reply's 1 min; the step list follows.
            MainLoop.Invoke(() => Device.Find<Views.SegmentedControl>(route).SelectedSegment = 1);
            Device.WaitFor(() => Text(route, "ArrivalTime").Text == "1 min", "no driving route");
            var list = MainLoop.Invoke(() => Device.Find<ListView>(route));
            Assert.Equal("Head north", MainLoop.Invoke(() => list.ItemsSource.Cast<Directions.Step>().First().SourceText));
            Assert.Equal(new[] { 9, 3 }, map.Polylines.Select(l => l.Positions.Count));

            // Tapping row 1 moves the camera to zoom 16 at that step, whose latitude is the
            // target's 35.447.
            MainLoop.Invoke(() => list.NotifyRowTapped(1, null));
            Device.WaitFor(() => map.CameraPosition.Zoom == 16 && map.CameraPosition.Target.Latitude == 35.447, "the map did not move to the step");
        }

        [Fact]
        public void WithoutARouteOrAPositionGotoDrawsTheStraightLineOrFails()
        {
            using var server = new Server();
            var info = OpenShelter(OpenMap());
            // With the directions server unreachable, the page falls back to a straight line: a
            // distance of 240m, no time, and a 2-point second polyline.
            Constants.DirectionsUrl = "http://127.0.0.1:9/";
            var route = Goto(info);
            Assert.Equal(Translate.Get("RouteNotFound"), Device.WaitDialog().Message);
            Assert.Equal(("240m", "--"), MainLoop.Invoke(() => (Text(route, "DistanceRoute").Text, Text(route, "ArrivalTime").Text)));
            Assert.Equal(new[] { 9, 2 }, MapOf(route).Polylines.Select(l => l.Positions.Count));

            // Without a position, the refresh cannot route, and the failure text appears as a
            // label on the page.
            DeviceHost.Location = null;
            var refresh = MainLoop.Invoke(() => route.ToolbarItems.Last());
            Device.Touch(((IMenuItemController)refresh).Activate, () => Device.Find<Label>(route, l => l.Text == Translate.Get("RouteFailed")) != null, "no failure toast");
        }

        [Fact]
        public void WithTheLocationServiceOffGotoAsksForItAndOpensItsSettings()
        {
            using var server = new Server();
            var info = OpenShelter(OpenMap());
            DeviceHost.LocationEnabled = false;
            // Drains earlier effects, so only the intents raised after the alert are searched.
            DeviceEffects.Take();
            Goto(info);
            var alert = Device.WaitDialog();
            Assert.Equal(Translate.Get("LocationPermission"), alert.Message);
            // The alert's first button opens the system location settings.
            MainLoop.Invoke(() => alert.Answer(alert.Buttons[0]));
            Device.WaitFor(() => DeviceEffects.Take().Contains("intent: android.settings.LOCATION_SOURCE_SETTINGS"), "the location settings did not open");
        }

        [Fact]
        public void TheCompassPointsAtTheTargetOnlyOnADeviceWithOne()
        {
            Device.Start();
            var compass = MainLoop.Invoke(() => new CompassView());
            var arrow = MainLoop.Invoke(() => Device.Find<Image>(compass));
            MainLoop.Invoke(() => compass.StartCompassSensors());
            MainLoop.Invoke(() => compass.UpdateTarget(new Xamarin.Forms.GoogleMaps.Position(0, 1), new Xamarin.Forms.GoogleMaps.Position(0, 0)));
            // Before a heading is set, the arrow stays at 0 even though a target has been given.
            Assert.Equal(0, MainLoop.Invoke(() => arrow.Rotation));

            DeviceHost.Heading = 30;
            MainLoop.Invoke(() => compass.StartCompassSensors());
            // The target (0, 1) lies due east of (0, 0), a bearing of 90, so a heading of 30 turns
            // the arrow by 90 − 30 = 60.
            Device.WaitFor(() => arrow.Rotation == 60, "the arrow does not point east");
            MainLoop.Invoke(() => compass.UpdateTarget(new Xamarin.Forms.GoogleMaps.Position(1, 0), new Xamarin.Forms.GoogleMaps.Position(0, 0)));
            // A target due north has a bearing of 0, and 0 − 30 is kept in the range 0 to 360 as
            // 330; the comparison is checked to six decimal places.
            Assert.Equal(330, arrow.Rotation, 6);
        }
    }
}
