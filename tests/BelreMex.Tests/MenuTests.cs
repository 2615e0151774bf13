/*
 * Tests the side menu of a running app against a local server: changing the language, push
 * switches, pages opened from menu rows, tutorials and the version row. Menu and List reach the
 * menu page and its ListView, Row matches an item by its Id, and Opened waits for a modal
 * NavigationPage with the expected root. Rows are tapped with Device.TapRow, and the server's
 * Store file is read to see what the app sent.
 */
using System.IO;
using System.Linq;
using BelreMex.Pages;
using BelreMex.Pages.Link;
using BelreMex.Pages.Tool;
using BelreMex.Pages.Tutorial;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BelreMex.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// The menu is the Master of the MasterDetailPage main page.
        /// </summary>
        static MenuPage Menu(App app) => MainLoop.Invoke(() => (MenuPage)((MasterDetailPage)app.MainPage).Master);

        static ListView List(MenuPage menu) => MainLoop.Invoke(() => Device.Find<ListView>(menu));

        /// <summary>
        /// Reads an int Id property by reflection, so items of any type with such a property match;
        /// it also checks switch binding contexts.
        /// </summary>
        static bool Row(object item, int id) => (int)item.GetType().GetProperty("Id").GetValue(item) == id;

        static T Opened<T>(App app) where T : Page
        {
            // Only the top of the modal stack is checked.
            Device.WaitFor(() => app.MainPage.Navigation.ModalStack.LastOrDefault() is NavigationPage n && n.RootPage is T, "the page did not open");
            return MainLoop.Invoke(() => (T)((NavigationPage)app.MainPage.Navigation.ModalStack.Last()).RootPage);
        }

        [Fact]
        public void ChangingTheLanguageStoresItTellsTheServerAndRebuildsTheScreen()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var before = MainLoop.Invoke(() => app.MainPage);
            // Row 45 opens a sheet whose first three choices are the language names.
            Device.TapRow(List(Menu(app)), item => Row(item, 45));
            var sheet = Device.WaitDialog();
            Assert.Equal(new[] { "日本語", "中文", "한국어" }, sheet.Buttons.Take(3));
            sheet.Answer("한국어");

            // Choosing a language replaces app.MainPage with a new MainPage, stores the code in
            // App.User.Lang and sends it to the server, whose Store file then holds it.
            Device.WaitFor(() => app.MainPage != before && app.MainPage is MainPage, "the main screen was not rebuilt");
            Assert.Equal("ko", App.User.Lang);
            Assert.Contains("\"Lang\": \"ko\"", File.ReadAllText(server.Store));
            var tabs = MainLoop.Invoke(() => (TabbedPage)((MasterDetailPage)app.MainPage).Detail);
            // Tab 2 is Home, now titled in Korean.
            Assert.Equal("홈", tabs.Children[2].Title);
            Assert.NotNull(MainLoop.Invoke(() => Device.Find<Label>(Menu(app), l => l.Text == "한국어")));
        }

        [Fact]
        public void PushSwitchesFollowTheServerAndFlipBackWhenItFails()
        {
            // Not in a using block: the server is disposed mid-test so the next change fails.
            var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var notice = MainLoop.Invoke(() => Device.Find<Switch>(Menu(app), s => Row(s.BindingContext, 47)));
            MainLoop.Invoke(() => notice.IsToggled = false);
            // Turning the switch off sets IsRecivedNotice false and writes "Notice": false to the
            // server's Store file.
            Device.WaitFor(() => !App.User.IsRecivedNotice && File.ReadAllText(server.Store).Contains("\"Notice\": false"), "the server was not told");

            server.Dispose();
            MainLoop.Invoke(() => notice.IsToggled = true);
            // With the server down the switch returns to off and the stored flag stays false.
            Device.WaitFor(() => !notice.IsToggled, "the switch did not flip back");
            Assert.False(App.User.IsRecivedNotice);
        }

        [Fact]
        public void ToolAndLinkOpenWithACloseButton()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            foreach (var (id, close) in new[] { (21, true), (23, true) })
            {
                Device.TapRow(List(Menu(app)), item => Row(item, id));
                var page = id == 21 ? (Page)Opened<ToolPage>(app) : Opened<LinkPage>(app);
                // The close button is the one toolbar item with Priority 1; Single fails if there
                // are none or several.
                var closeItem = MainLoop.Invoke(() => page.ToolbarItems.Single(t => t.Priority == 1));
                MainLoop.Invoke(() => ((IMenuItemController)closeItem).Activate());
                Device.WaitFor(() => app.MainPage.Navigation.ModalStack.Count == 0, "the page did not close");
                System.Threading.Thread.Sleep(350);
            }
        }

        [Fact]
        public void HelpContactPolicyAndCreditShowTheirDownloadedPages()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            foreach (var (id, file) in new[] { (41, "help/en.html"), (43, "contact/index.html"), (51, "policy/index.html"), (52, "credit/index.html") })
            {
                Device.TapRow(List(Menu(app)), item => Row(item, id));
                var page = Opened<LocalWebPage>(app);
                var web = MainLoop.Invoke(() => Device.Find<WebViewer>(page));
                // Each page loads its downloaded file under Contents and must have a non-empty
                // title.
                Device.WaitFor(() => (web.Source as UrlWebViewSource)?.Url.EndsWith("Contents/" + file) == true
                    && !string.IsNullOrEmpty(WebViews.Title(web)), "the page was not loaded");
                if (id == 41)
                {
                    // Help opens its links as pages of their own: one with "@" opens one page, which loads.
                    MainLoop.Invoke(() => web.Source = BelreMex.Common.Constants.ApiUrl + "data/html/guide/en/1.html?from=help@belre.example");
                    // The "@" link opens a WebViewPage as a second modal page.
                    Device.WaitFor(() => app.MainPage.Navigation.ModalStack.Count > 1, "the link's page did not open");
                    var linked = MainLoop.Invoke(() => (WebViewPage)((NavigationPage)app.MainPage.Navigation.ModalStack[1]).RootPage);
                    Device.WaitFor(() => !string.IsNullOrEmpty(WebViews.Title(Device.Find<WebViewer>(linked))), "the link's page did not load");
                    // Exactly two modal pages, so the link opened one page and no more.
                    Assert.Equal(2, MainLoop.Invoke(() => app.MainPage.Navigation.ModalStack.Count));
                    // This pops the link's page; the pop below closes the help page.
                    MainLoop.Invoke(() => app.MainPage.Navigation.PopModalAsync(false));
                }
                MainLoop.Invoke(() => app.MainPage.Navigation.PopModalAsync(false));
                System.Threading.Thread.Sleep(350);
            }
        }

        [Fact]
        public void TutorialsOpenFromTheirRowAndTheCheckStoresItsFlag()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            Device.TapRow(List(Menu(app)), item => Row(item, 42));
            var index = Opened<TutorialIndexPage>(app);
            // Row 3 of the tutorial index opens tutorial 03.
            Device.TapRow(MainLoop.Invoke(() => Device.Find<ListView>(index)), item => Row(item, 3));
            var tutorial = Opened<TutorialPage>(app);
            var web = MainLoop.Invoke(() => Device.Find<WebViewer>(tutorial));
            Device.WaitFor(() => ((UrlWebViewSource)web.Source)?.Url.EndsWith("Contents/tutorial/03.html") == true && WebViews.Text(web) != null, "the tutorial did not load");

            // The check a tutorial shows with a name (the index shows none): "don't show again"
            var named = MainLoop.Invoke(() => new TutorialPage("Tutorial03", ((UrlWebViewSource)web.Source).Url));
            MainLoop.Invoke(() => Device.Find<CustomCheckbox>(named).IsChecked = true);
            // Tapping the button with the box checked stores true under "MessageChecker." plus the
            // tutorial's name, read back through a fresh DataStoreService.
            Device.Tap(MainLoop.Invoke(() => Device.Find<Button>(named)), () => new Droid.Services.DataStoreService().GetBool("MessageChecker.Tutorial03", false));
        }

        [Fact]
        public void TheVersionRowShowsVersionAndBuild()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            // The label shows the version followed by the build in parentheses.
            var version = MainLoop.Invoke(() => Device.Find<Label>(Menu(app), l => l.Text == "1.0.0(1)"));
            Assert.NotNull(version);
        }
    }
}
