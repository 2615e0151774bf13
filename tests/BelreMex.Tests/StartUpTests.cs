/*
 * Drives the app through its launch paths against a local Server: a first launch that picks
 * English and taps Start, a later launch on a device folder that already holds a registration, a
 * first launch with no reachable server, a package update when the server's app.json changes, and
 * an end-of-service value. Most tests start their own Server, which points the Constants URLs at
 * its port, and use a fresh folder from Device.NewFolder. FirstLaunch is static so ToolTests can
 * reuse it to reach the main page. Page objects are read and clicked inside MainLoop.Invoke, while
 * the waits run on the test thread.
 */
using System.IO;
using System.Linq;
using BelreMex.Pages;
using BelreMex.Pages.Components;
using BelreMex.Pages.SetUp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BelreMex.Tests
{
    public class StartUpTests
    {
        /// <summary>A first launch on a new device: English, then Start.</summary>
        public static App FirstLaunch(string folder)
        {
            var app = Device.Start(folder);
            var page = MainLoop.Invoke(() => ((NavigationPage)app.MainPage).CurrentPage);
            var language = MainLoop.Invoke(() => Device.Find<CornerRoundButton>(page, b => b.StyleId == "Language"));
            // The click opens a dialog; WaitDialog blocks until it is shown, and Answer picks
            // English.
            MainLoop.Invoke(() => ((IButtonController)language).SendClicked());
            Device.WaitDialog().Answer("English");
            var start = MainLoop.Invoke(() => Device.Find<CornerRoundButton>(page, b => b.StyleId == "NextButton"));
            // Start is looked up once, then polled until it becomes visible after the language is
            // chosen.
            Device.WaitFor(() => start.IsVisible, "no Start button");
            // The tap counts as done once a modal page is pushed; the next wait lasts until
            // MainPage becomes the root.
            Device.Tap(start, () => app.MainPage.Navigation.ModalStack.Count > 0);
            Device.WaitFor(() => app.MainPage is MainPage, "the main page did not open");
            return app;
        }

        /// <summary>A later launch on a registered device, up to its main screen.</summary>
        public static App LaterLaunch(string folder)
        {
            var app = Device.Start(folder);
            Device.WaitFor(() => app.MainPage is MainPage, "the main page did not open");
            return app;
        }

        [Fact]
        public void FirstLaunchDownloadsRegistersAndShowsTheMainPage()
        {
            using var server = new Server();
            var folder = Device.NewFolder();
            var app = FirstLaunch(folder);

            // A 32-character id that also appears in the Server's users.json shows that
            // registration reached this Server's store.
            Assert.Equal(32, App.User.UserId.Length);
            Assert.Contains(App.User.UserId, File.ReadAllText(server.Store));
            // Downloaded packages land under Documents in the device folder given to FirstLaunch.
            Assert.True(File.Exists(Path.Combine(folder, "Documents", "Contents", "help", "en.html")));
            Assert.True(File.Exists(Path.Combine(folder, "Documents", "offlinemap", "tiles.zip")));
            Assert.Equal("1", App.VersionInfo.Images);
            var tabs = MainLoop.Invoke(() => (TabbedPage)((MasterDetailPage)app.MainPage).Detail);
            // The tabs must appear in this order, with Home selected.
            Assert.Equal(new[] { "Disaster info", "Tools", "Home", "Notices", "Guide" }, tabs.Children.Select(t => t.Title));
            Assert.Equal("Home", MainLoop.Invoke(() => tabs.CurrentPage.Title));
        }

        [Fact]
        public void FirstLaunchWithoutTheServerAlertsAndStartWorksLater()
        {
            var app = Device.Start();
            var page = MainLoop.Invoke(() => ((NavigationPage)app.MainPage).CurrentPage);
            var start = MainLoop.Invoke(() => Device.Find<CornerRoundButton>(page, b => b.StyleId == "NextButton"));
            // ApiUrl is changed only after the first page is up, so the Start tap's request fails
            // and the LoadingSignError alert appears.
            Common.Constants.ApiUrl = "http://127.0.0.1:9/";
            // The tap may end with a modal page pushed or only with a dialog shown, so either one
            // ends the wait.
            Device.Tap(start, () => app.MainPage.Navigation.ModalStack.Count > 0 || Screen.Dialogs.Count > 0);
            var alert = Device.WaitDialog();
            Assert.Equal(Localization.Translate.Get("LoadingSignError"), alert.Message);
            alert.Answer("OK");
            // After OK the setup page must be popped, which leaves the same Start button free for
            // another try.
            Device.WaitFor(() => app.MainPage.Navigation.ModalStack.Count == 0, "the setup page stayed open");

            // The new Server sets ApiUrl to its own port, so the retry with the same button
            // succeeds.
            using var server = new Server();
            Device.Tap(start, () => app.MainPage.Navigation.ModalStack.Count > 0);
            Device.WaitFor(() => app.MainPage is MainPage, "the main page did not open");
        }

        [Fact]
        public void LaterLaunchDownloadsOnlyChangedPackages()
        {
            var folder = Device.NewFolder();
            // The first launch uses a throwaway Server that is disposed before the second launch
            // starts.
            using (new Server()) FirstLaunch(folder);
            var help = Path.Combine(folder, "Documents", "Contents", "help", "en.html");
            var polygon = Path.Combine(folder, "Documents", "EvacuationSite", "polygon.geojson");
            // Deleting one file from each package shows which packages the later launch downloads
            // again.
            File.Delete(help);
            File.Delete(polygon);

            // Only the Contents version goes from 1 to 2, so help/en.html under Contents must come
            // back while polygon.geojson under EvacuationSite stays missing.
            using var server = new Server(Server.FixtureWith("app.json", json => json.Replace("\"Contents\": \"1\"", "\"Contents\": \"2\"")));
            var app = Device.Start(folder);
            Device.WaitFor(() => app.MainPage is MainPage, "the main page did not open");
            Assert.True(File.Exists(help));
            Assert.False(File.Exists(polygon));
            Assert.Equal("2", App.VersionInfo.Contents);
        }

        [Fact]
        public void AnEndedServiceStopsAtTheAlert()
        {
            var folder = Device.NewFolder();
            using (new Server()) FirstLaunch(folder);

            // EndOfServiceDate goes from null to a date, and the launch on the registered folder
            // must stop at the AppServiceEnd alert.
            using var server = new Server(Server.FixtureWith("app.json", json => json.Replace("\"EndOfServiceDate\": null", "\"EndOfServiceDate\": \"2026-01-01\"")));
            var app = Device.Start(folder);
            Assert.Equal(Localization.Translate.Get("AppServiceEnd"), Device.WaitDialog().Message);
            // The half-second pause gives the app time to move on if it were going to; the root
            // must still be SetUpPage.
            System.Threading.Thread.Sleep(500);
            Assert.IsType<SetUpPage>(MainLoop.Invoke(() => app.MainPage));
        }
    }
}
