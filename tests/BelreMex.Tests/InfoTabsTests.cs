/*
 * Tests the disaster info, notice and guide tabs of a running app against a local server,
 * including speech and what stays stored once the server is gone. Helpers find a tab's
 * NavigationPage, select it, restart the app over a folder and read a ListView's rows, with every
 * page access made through MainLoop.Invoke. Device effects such as spoken text are pulled from
 * DeviceEffects into one list per test, and tests wait with Device.WaitFor until a state or an
 * effect line appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;
using BelreMex.Items;
using BelreMex.Pages;
using BelreMex.Pages.DisasterInfo;
using BelreMex.Pages.Guide;
using BelreMex.Pages.Notice;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BelreMex.Tests
{
    public class InfoTabsTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test starts with an empty
        /// list.
        /// </summary>
        readonly List<string> effects = new List<string>();

        bool Reported(string line)
        {
            // Appends whatever Take returns before checking, so a line seen in an earlier poll
            // still counts on a later one.
            effects.AddRange(DeviceEffects.Take());
            return effects.Contains(line);
        }

        static NavigationPage Nav<T>(App app) => MainLoop.Invoke(() =>
            ((TabbedPage)((MasterDetailPage)app.MainPage).Detail).Children.OfType<NavigationPage>().First(n => n.RootPage is T));

        static T Tab<T>(App app) where T : ContentPage
        {
            var nav = Nav<T>(app);
            // Setting CurrentPage selects the tab; the root page is returned at once, so callers
            // wait for its content themselves.
            MainLoop.Invoke(() => ((TabbedPage)nav.Parent).CurrentPage = nav);
            return (T)nav.RootPage;
        }

        static App Restart(string folder)
        {
            var app = Device.Start(folder);
            Device.WaitFor(() => app.MainPage is MainPage, "the main page did not open");
            return app;
        }

        /// <summary>
        /// Returns an empty list while ItemsSource is null or not of T items, so waits on a row
        /// count can poll before loading.
        /// </summary>
        static List<T> Rows<T>(ListView list) => MainLoop.Invoke(() => (list.ItemsSource as IEnumerable<T>)?.ToList() ?? new List<T>());

        static void TapSpeaker(Page page) => MainLoop.Invoke(() =>
        {
            // Takes the first ClickableView on the page as the speaker and fires its first tap
            // recognizer directly.
            var speaker = Device.Find<ClickableView>(page);
            speaker.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(speaker);
        });

        /// <summary>The list as loaded on choosing the tab (as the first tab, it is loaded once at the start too).</summary>
        static DisasterInfoView DisasterInfo(App app)
        {
            var page = (DisasterInfoPage)Nav<DisasterInfoPage>(app).RootPage;
            Device.WaitFor(() => page.Content is DisasterInfoView { ItemsSource: not null }, "the first tab was not loaded");
            var list = (DisasterInfoView)page.Content;
            // Remembered so the wait below can tell the list reloaded by selecting the tab from
            // the one loaded at startup.
            var before = list.ItemsSource;
            Tab<DisasterInfoPage>(app);
            Device.WaitFor(() => page.Content == list && list.ItemsSource != before, "no disaster info list");
            return list;
        }

        [Fact]
        public void DisasterInfoListsMailsByDateAndReadsOneAloudUntilTappedAgain()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var list = DisasterInfo(app);
            // English dates (MM/dd/yyyy) sorted as text would put the 2025 mail first
            Assert.Equal(new[] { 12, 8, 3 }, Rows<DisasterInfoItems>(list).Select(x => x.Id));
            // The first row's icon is read from its templated cell and must exist as a file on
            // disk.
            var icon = MainLoop.Invoke(() => ((FileImageSource)Device.Find<Image>(((ITemplatedItemsView<Cell>)list).TemplatedItems[0]).Source).File);
            Assert.True(File.Exists(icon) && icon.EndsWith("bousai_mail1.png"), icon);

            var nav = (NavigationPage)list.Parent.Parent;
            // Row 0 is the newest mail, id 12.
            MainLoop.Invoke(() => list.NotifyRowTapped(0, null));
            Device.WaitFor(() => nav.CurrentPage is DisasterInfoDetailPage, "the mail did not open");
            var detail = nav.CurrentPage;
            // The one span with a tap recognizer is the link; Single fails if the text holds none
            // or more than one.
            var link = MainLoop.Invoke(() => Device.Find<LinkerLabel>(detail).FormattedText.Spans.Single(s => s.GestureRecognizers.Count > 0).Text);
            Assert.Equal("https://www.city.belre.example/bousai/", link);

            // The first tap speaks the title and the second stops; the one second pause then shows
            // the mail's date line is not spoken after the stop.
            TapSpeaker(detail);
            Device.WaitFor(() => Reported("speak: Heavy rain warning issued"), "the title was not spoken");
            TapSpeaker(detail);
            Device.WaitFor(() => Reported("speak: stopped"), "speaking did not stop");
            System.Threading.Thread.Sleep(1000);
            Assert.False(Reported("speak: 12/10/2026 09:30"));
            Assert.Equal("ic_speaker_on", MainLoop.Invoke(() => ((FileImageSource)Device.Find<Image>(detail).Source).File));
        }

        [Fact]
        public void DisasterInfoRefreshReloadsAndAnEmptyListShowsNoData()
        {
            // An unchanged copy of the fixtures, whose files this test rewrites while the server
            // runs.
            var data = Server.FixtureWith("app.json", json => json);
            using var server = new Server(data);
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var list = DisasterInfo(app);
            Assert.False(MainLoop.Invoke(() => ((View)list.Footer).IsVisible));

            // Emptying the mail fixture and running RefreshCommand must fetch again, leaving no
            // rows, a visible footer and the refresh indicator off.
            File.WriteAllText(Path.Combine(data, "data", "json", "bousaimail", "en.json"), "[]");
            MainLoop.Invoke(() => list.RefreshCommand.Execute(null));
            Device.WaitFor(() => Rows<DisasterInfoItems>(list).Count == 0 && ((View)list.Footer).IsVisible && !list.IsRefreshing, "the empty list did not show NoData");
        }

        static NoticeView Notices(App app, int count)
        {
            var page = Tab<NoticePage>(app);
            // Waits for exactly count rows, so a partly loaded list is not returned.
            Device.WaitFor(() => page.Content is NoticeView v && Rows<NoticeItems>(v).Count == count, $"no list of {count} notices");
            return MainLoop.Invoke(() => (NoticeView)page.Content);
        }

        [Fact]
        public void NoticesStayReadAfterOpeningAcrossARestartAndWithoutTheServer()
        {
            var folder = Device.NewFolder();
            using (var server = new Server())
            {
                var app = StartUpTests.FirstLaunch(folder);
                var list = Notices(app, 2);
                Assert.All(Rows<NoticeItems>(list), x => Assert.True(x.IsUnread));
                MainLoop.Invoke(() => list.NotifyRowTapped(0, null));
                var nav = (NavigationPage)list.Parent.Parent;
                Device.WaitFor(() => nav.CurrentPage is WebViewPage, "the notice did not open");
                // Opening the notice in a WebViewPage marks its row read in the list already
                // shown.
                Device.WaitFor(() => !Rows<NoticeItems>(list)[0].IsUnread, "the notice stayed unread");

                // a later start with the server: the stored read state is kept when the list is replaced
                Assert.Equal(new[] { false, true }, Rows<NoticeItems>(Notices(Restart(folder), 2)).Select(x => x.IsUnread));
            }

            // Past the using block the server is gone, so names and read state come from what the
            // app stored.
            var stored = Rows<NoticeItems>(Notices(Restart(folder), 2));
            Assert.Equal(new[] { "Belre City comprehensive disaster drill", "Check your household emergency supplies" }, stored.Select(x => x.Name));
            Assert.Equal(new[] { false, true }, stored.Select(x => x.IsUnread));
        }

        [Fact]
        public void NoticesShowOnlyThoseWhosePublishDatesIncludeToday()
        {
            var data = Server.FixtureWith("app.json", json => json);
            var today = DateTime.Now.Date;
            string Notice(int id, DateTime start, DateTime end) =>
                $"{{\"id\":{id},\"language\":\"en\",\"name\":\"n{id}\",\"updated_at\":\"{today:s}\",\"publish_start\":\"{start:s}\",\"publish_end\":\"{end:s}\"}}";
            File.WriteAllText(Path.Combine(data, "data", "json", "notice", "en.json"), "[" + string.Join(",",
                Notice(1, today.AddDays(-9), today.AddDays(-1).AddHours(23)),
                Notice(2, today.AddHours(23), today.AddMinutes(30)),
                Notice(3, today.AddDays(1), today.AddDays(9))) + "]");
            using var server = new Server(data);
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            Assert.Equal(new[] { 2 }, Rows<NoticeItems>(Notices(app, 1)).Select(x => x.Id));
        }

        [Fact]
        public void GuideListsArticlesOpensAndReadsOneAndShowsTheStoredListOffline()
        {
            var folder = Device.NewFolder();
            using (var server = new Server())
            {
                var app = StartUpTests.FirstLaunch(folder);
                var page = Tab<GuidePage>(app);
                var nav = (NavigationPage)page.Parent;
                Device.WaitFor(() => page.Content is ListView l && Rows<GuideItems>(l).Count == 3, "no guide list");
                var list = MainLoop.Invoke(() => (ListView)page.Content);
                Assert.Equal("When an earthquake strikes", Rows<GuideItems>(list)[0].Name);

                Device.Touch(() => list.NotifyRowTapped(1, null), () => nav.CurrentPage is WebViewPage, "the article did not open");
                Device.WaitFor(() => WebViews.Text(Device.Find<WebView>(nav.CurrentPage)) != null, "the article did not load");
                TapSpeaker(nav.CurrentPage);
                // The spoken text is the article's title followed by its body.
                Device.WaitFor(() => Reported("speak: Preparing for heavy rain and floods Check the risks at your home on the hazard map and evacuate early."), "the article was not spoken");
                TapSpeaker(nav.CurrentPage);
                Device.WaitFor(() => Reported("speak: stopped"), "speaking did not stop");
            }

            // Restarted with no server, the three articles come from storage.
            var guide = Tab<GuidePage>(Restart(folder));
            Device.WaitFor(() => guide.Content is ListView l && Rows<GuideItems>(l).Count == 3, "no stored guide list");
        }
    }
}
