/*
 * Drives the Home tab of a running app against a local server: Home walks the page tree to the
 * Home root, BannerState reads the shelter banner's text and colour, and each test waits on the
 * main loop for the screen to reach an expected state. The banner test launches twice over one
 * folder, changing the server's top data in between.
 */
using System.Linq;
using BelreMex.Pages;
using BelreMex.Pages.Home;
using BelreMex.Pages.Shelter;
using BelreMex.Pages.SocialNetwork;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BelreMex.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Walks the MasterDetailPage detail, the selected tab and its navigation root; any other
        /// page shape throws an invalid cast, so Home must be the selected tab.
        /// </summary>
        static HomePage Home(App app) => MainLoop.Invoke(() => (HomePage)((NavigationPage)((TabbedPage)((MasterDetailPage)app.MainPage).Detail).CurrentPage).RootPage);

        static string BannerState(HomePage home)
        {
            var banner = Device.Find<Label>(home, l => l.StyleId == "ShelterStatusLabel");
            // Text and the parent's background hex are joined with "/" so one comparison checks
            // both, e.g. the open text followed by red's hex.
            return banner.Text + "/" + ((View)banner.Parent).BackgroundColor.ToHex();
        }

        [Fact]
        public void TheBannerShowsWhetherSheltersAreOpen()
        {
            var folder = Device.NewFolder();
            using (new Server())
            {
                var home = Home(StartUpTests.FirstLaunch(folder));
                Device.WaitFor(() => BannerState(home) == Localization.Translate.Get("OpeningShelters") + "/" + Color.Red.ToHex(), "not shown open");
                Assert.NotNull(MainLoop.Invoke(() => ((FileImageSource)Device.Find<Image>(home, i => i.StyleId == "DcpCenter").Source).File));
            }
            // Every "true" in the top fixture becomes "false", which the banner then shows as
            // closed in the theme colour.
            using (new Server(Server.FixtureWith("json/top/en.json", json => json.Replace("true", "false"))))
            {
                var home = Home(StartUpTests.LaterLaunch(folder));
                Device.WaitFor(() => home != null && BannerState(home) == Localization.Translate.Get("ClosingShelters") + "/" + Common.Constants.ThemeColor.ToHex(), "not shown closed");
            }
        }

        [Fact]
        public void TheShelterPageSplitsOpenAndClosedSheltersGroupedByCity()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var home = Home(app);
            // Tapping the banner label opens the shelter list modally inside a NavigationPage.
            Device.TapView(MainLoop.Invoke(() => Device.Find<ClickableLabel>(home, l => l.StyleId == "ShelterStatusLabel")),
                () => app.MainPage.Navigation.ModalStack.LastOrDefault() is NavigationPage n && n.RootPage is ShelterPage, "the shelter page did not open");
            var list = MainLoop.Invoke(() => Device.Find<ShelterView>(app.MainPage.Navigation.ModalStack.Last()));
            // Formats each city group as "City: shelter, shelter" and joins groups with " | ", so
            // one string fixes both grouping and order.
            string Shown() => string.Join(" | ", ((System.Collections.Generic.IEnumerable<ObservableGroupCollection<string, Items.ShelterSoltetiaNetItems>>)list.ItemsSource)
                .Select(g => g.Key + ": " + string.Join(", ", g.Select(s => s.ShelterName))));

            Device.WaitFor(() => list.ItemsSource != null && Shown() == "Belre City North Ward: North Elementary School | Belre City South Ward: South Junior High School", "open shelters: " + MainLoop.Invoke(() => list.ItemsSource == null ? "" : Shown()));
            // Segment 1 switches to closed shelters; here the groups are not alphabetical, South
            // Ward comes before North Ward.
            MainLoop.Invoke(() => Device.Find<SegmentedControl>(app.MainPage.Navigation.ModalStack.Last()).SelectedSegment = 1);
            Device.WaitFor(() => Shown() == "Belre City South Ward: South Gymnasium, Central Community Hall | Belre City North Ward: North District Center", "closed shelters: " + MainLoop.Invoke(Shown));
        }

        [Fact]
        public void APageLinkTileOpensItsPage()
        {
            using var server = new Server();
            var home = Home(StartUpTests.FirstLaunch(Device.NewFolder()));
            // The tile is found by the full type name it carries as TriggerParam; tapping it
            // pushes that page on Home's navigation stack.
            var tile = MainLoop.Invoke(() => Device.Find<HomeButton>(home, b => b.TriggerParam == typeof(SocialNetworkPage).FullName));
            Device.TapView(tile, () => home.Navigation.NavigationStack.LastOrDefault() is SocialNetworkPage, "the tile's page did not open");
        }
    }
}
