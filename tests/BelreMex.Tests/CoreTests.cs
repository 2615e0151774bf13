/*
 * Tests the app as the headless device runs it. Device.Start boots on a new data folder and
 * launches MainActivity. The tests then read and touch the page tree on the main loop through
 * MainLoop.Invoke, while checks run on the test thread. The tests cover the first launch showing
 * the welcome page, choosing English from the language action sheet, and Translate giving each
 * language its own text.
 */
using System.Linq;
using BelreMex.Localization;
using BelreMex.Pages.Components;
using BelreMex.Pages.Welcomes;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BelreMex.Tests
{
    public class CoreTests
    {
        [Fact]
        public void FirstLaunchShowsTheWelcomePage()
        {
            var app = Device.Start();
            // The 'as' casts turn a wrong page type into null, so the NotNull check fails cleanly
            // instead of a cast throwing on the main loop.
            var welcome = MainLoop.Invoke(() => (app.MainPage as NavigationPage)?.CurrentPage as WelcomePage);
            Assert.NotNull(welcome);
            Assert.IsType<WelcomeView1>(welcome.Content);
            Assert.True(MainLoop.Invoke(() => Screen.Shown.Contains(welcome)));
        }

        [Fact]
        public void ChoosingEnglishStoresItAndRelabelsTheView()
        {
            var app = Device.Start();
            var page = MainLoop.Invoke(() => ((NavigationPage)app.MainPage).CurrentPage);
            var language = MainLoop.Invoke(() => Device.Find<CornerRoundButton>(page, b => b.StyleId == "Language"));
            var start = MainLoop.Invoke(() => Device.Find<CornerRoundButton>(page, b => b.StyleId == "NextButton"));
            Assert.False(start.IsVisible);

            MainLoop.Invoke(() => ((IButtonController)language).SendClicked());
            // Tapping Language opens an action sheet, which Screen records as a Dialog; WaitDialog
            // polls for up to Device.Timeout and returns the newest one.
            var sheet = Device.WaitDialog();
            Assert.Equal(new[] { "日本語", "English", "中文", "한국어", Translate.Get("Close") }, sheet.Buttons);
            sheet.Answer("English");

            // Answer hands the choice back to the app, which reacts on the main loop, so the test
            // polls until Start turns visible rather than checking at once.
            Device.WaitFor(() => start.IsVisible, "Start did not appear");
            Assert.Equal("en", DependencyService.Get<IDataStore>().GetString("Lang", ""));
            var welcome = Device.Find<Label>(page, l => l.StyleId == "WelcomeHome");
            Device.WaitFor(() => welcome.Text == Translate.Get("Welcome") && start.Text == "Start", "labels not in English");
            Assert.Equal("English", language.Text);
        }

        [Fact]
        public void TranslateGivesEachLanguagesText()
        {
            var app = Device.Start();
            var texts = new[] { "ja", "en", "zh", "ko" }.Select(lang =>
            {
                // Each language is set and waited on before Translate.Get is called, so every read
                // sees the language just set.
                App.User.ChangePushSetting(lang, true, true, false).Wait();
                return Translate.Get("Start");
            }).ToList();
            // Four distinct texts mean no language falls back to another's text. Index 1 is "en",
            // so it must be the English word. An unknown key comes back unchanged.
            Assert.Equal(4, texts.Distinct().Count());
            Assert.Equal("Start", texts[1]);
            Assert.Equal("NoSuchKey", Translate.Get("NoSuchKey"));

            // {l:Translate Back} (positional) on the welcome page, in the language set last
            var welcome = MainLoop.Invoke(() => new WelcomePage());
            Assert.Equal(Translate.Get("Back"), NavigationPage.GetBackButtonTitle(welcome));
            Assert.NotEqual("Back", NavigationPage.GetBackButtonTitle(welcome));
        }
    }
}
