/*
 * Tests the link and foreigners' link pages, taps that open URLs, and what the link page shows
 * with an empty list or no server. Shown flattens a grouped list into one comparable string, and
 * Open pushes a new page modally inside a NavigationPage on the main loop; tests then wait for the
 * page's content to become the expected view.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using BelreMex.Items;
using BelreMex.Pages;
using BelreMex.Pages.Foreigners;
using BelreMex.Pages.Link;
using BelreMex.Pages.Shelter;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BelreMex.Tests
{
    public class LinkTests
    {
        /// <summary>
        /// Gives "Type: name, name | Type: ..." or "" before ItemsSource is set, so it can be
        /// polled while loading.
        /// </summary>
        static string Shown(ListView list) => list.ItemsSource == null ? "" : string.Join(" | ",
            ((IEnumerable<ObservableGroupCollection<string, LinkItems>>)list.ItemsSource).Select(g => g.Key + ": " + string.Join(", ", g.Select(l => l.Name))));

        static T Open<T>(App app) where T : Page, new()
        {
            var page = MainLoop.Invoke(() => new T());
            // Pushed without animation; tests then wait for the page's content.
            MainLoop.Invoke(() => app.MainPage.Navigation.PushModalAsync(new NavigationPage(page), false));
            return page;
        }

        [Fact]
        public void LinksAreGroupedByTypeAndOrderedWithinIt()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var links = Open<LinkPage>(app);
            // The expected string fixes the group order and the order within each group.
            Device.WaitFor(() => links.Content is LinkView view && Shown(view) ==
                "Disaster information: Belre City disaster portal, Japan Meteorological Agency | Lifelines: Belre Power outage information, Belre City Waterworks", "links not in order");
            var foreigners = Open<ForeignersPage>(app);
            Device.WaitFor(() => foreigners.Content is ForeignersView view && Shown(view) ==
                "Multilingual information: Multilingual disaster guide | Consultation: Foreign residents' consultation center", "foreigners' links not in order");
        }

        [Fact]
        public void ALinkRowAndAShelterRouteOpenTheirUrls()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var links = Open<LinkPage>(app);
            Device.WaitFor(() => links.Content is LinkView view && Shown(view) != "", "no links");
            // Earlier effects are taken and dropped so the check below sees what the tap produced.
            DeviceEffects.Take();
            Device.TapRow(MainLoop.Invoke(() => (ListView)links.Content), item => ((LinkItems)item).Name == "Japan Meteorological Agency");
            // A link row opens its URL with an Android VIEW intent.
            Assert.Contains("intent: android.intent.action.VIEW https://www.jma.go.jp/bosai/", DeviceEffects.Take());

            var shelters = Open<ShelterPage>(app);
            ClickableStackLayout route = null;
            // The route is the clickable row bound to the named shelter; the assignment inside the
            // lambda keeps the found view for the tap below.
            Device.WaitFor(() => (route = Device.Find<ClickableStackLayout>(shelters, r => r.BindingContext is Items.ShelterSoltetiaNetItems s && s.ShelterName == "North Elementary School")) != null, "no shelter row");
            MainLoop.Invoke(() => route.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(route));
            // The shelter's address becomes the URL-encoded destination of a Google Maps
            // directions URL, spaces as "+" and the comma as "%2c".
            Assert.Contains("intent: android.intent.action.VIEW https://www.google.com/maps/dir/?api=1&destination=1-2-3+North+Ward%2c+Belre+City", DeviceEffects.Take());
        }

        [Fact]
        public void AnEmptyListShowsItsFooterAndAFailedLoadRetries()
        {
            var folder = Device.NewFolder();
            using (new Server()) StartUpTests.FirstLaunch(folder);
            // The link fixture is replaced by an empty array, which shows the list's footer
            // message.
            using (new Server(Server.FixtureWith("json/link/en.json", json => "[]")))
            {
                var links = Open<LinkPage>(StartUpTests.LaterLaunch(folder));
                Device.WaitFor(() => links.Content is LinkView view && ((ListFooterView)view.Footer).IsVisible, "no footer message");
            }

            // With no server running, this launch cannot load links and shows LoadingErrorView.
            var app = StartUpTests.LaterLaunch(folder);
            var page = Open<LinkPage>(app);
            Device.WaitFor(() => page.Content is LoadingErrorView, "no error view");
            // The server starts only after the error view is up, so the retry tap on its label is
            // what loads the links.
            using var server = new Server();
            Device.TapView(MainLoop.Invoke(() => Device.Find<ClickableLabel>(page)),
                () => page.Content is LinkView view && Shown(view).StartsWith("Disaster information"), "retry did not list the links");
        }
    }
}
