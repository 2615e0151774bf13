/*
 * Exercises the safety-check feature. One test saves the safety profile from its settings page,
 * reads it back after a restart and then clears it. Another posts the user's status to the person
 * finder and searches for it, while a third checks the mail, LINE and Twitter intents that carry
 * the location. Others cover the PFIF XML that PersonFinder writes and parses, and the message
 * shown when the search server is wrong or missing. Helpers walk from Home to the safety page on a
 * chosen segment and on to its settings, and press buttons by their translated text. They also
 * answer the raised alert, and read the profile from App.User or from a settings view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;
using BelreMex.Pages;
using BelreMex.Pages.Components;
using BelreMex.Pages.Safety;
using BelreMex.Pages.Settings;
using BelreMex.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static BelreMex.Localization.Translate;

namespace BelreMex.Tests
{
    public class SafetyTests
    {
        /// <summary>
        /// Gives the page on top of the selected tab's navigation stack.
        /// </summary>
        static Page Current(App app) => MainLoop.Invoke(() =>
            ((NavigationPage)((TabbedPage)((MasterDetailPage)app.MainPage).Detail).CurrentPage).CurrentPage);

        /// <summary>
        /// Runs Device.Find on the main loop, passing a null match straight through to it.
        /// </summary>
        static T Find<T>(Element root, Func<T, bool> match = null) where T : Element => MainLoop.Invoke(() => Device.Find(root, match));

        // Taps the button with the key's text and answers the alert that opens; gives its message.
        static string Press(Page page, string key)
        {
            // The tap counts as done once a dialog is open; the alert is answered with OK before
            // its message is returned.
            Device.Tap(Find<Button>(page, b => b.Text == Get(key)), () => Screen.Dialogs.Count > 0);
            var alert = Device.WaitDialog();
            alert.Answer("OK");
            return alert.Message;
        }

        // Home → Safety check, on the segment with the key's text.
        static SafetyPage OpenSafety(App app, string segment)
        {
            Device.TapView(Find<Pages.Home.HomeButton>(Current(app), b => b.TriggerParam == typeof(SafetyPage).FullName), () => Current(app) is SafetyPage, "the tap did nothing");
            var page = (SafetyPage)Current(app);
            // The segment is chosen by sending a click directly to the button whose text is the
            // segment's translation.
            MainLoop.Invoke(() => Device.Find<Button>(page, b => b.Text == Get(segment)).SendClicked());
            return page;
        }

        static SettingSafetyPage OpenSettings(App app, Page safety)
        {
            Device.TapView(Find<ClickableAbsoluteLayout>(safety), () => Current(app) is SettingSafetyPage, "the tap did nothing");
            return (SettingSafetyPage)Current(app);
        }

        /// <summary>
        /// Gives App.User's five profile fields in the same order as Shown, so one tuple comparison
        /// covers the whole profile.
        /// </summary>
        static (string, int, string, bool, string) Stored() => (App.User.SendName, App.User.Sex, App.User.Tel, App.User.IsLocationSend, App.User.Memo);

        static (string, int, string, bool, string) Shown(SettingSafetyView v) => MainLoop.Invoke(() => (v.InputName, v.InputSex, v.InputTel, v.IsLocation, v.InputMemo));

        /// <summary>
        /// Sex 2 appears as Female on the safety page, as the check after the restart confirms.
        /// </summary>
        static readonly (string, int, string, bool, string) Taro = ("Taro", 2, "090-1234", true, "At the city hall");

        static Pages.Components.ImageButton Send(Page page, string key) => Find<Pages.Components.ImageButton>(page, b => b.Text == Get(key));

        [Fact]
        public void TheSafetyProfileIsStoredReadBackAfterARestartAndCleared()
        {
            using var server = new Server();
            var folder = Device.NewFolder();
            var app = StartUpTests.FirstLaunch(folder);
            var safety = OpenSafety(app, "SafetyPageNotify");
            var view = Find<SettingSafetyView>(OpenSettings(app, safety));
            // The tuple assignment sets all five inputs in one main-loop call.
            MainLoop.Invoke(() => (view.InputName, view.InputSex, view.InputTel, view.IsLocation, view.InputMemo) = Taro);
            // Saving writes the profile to App.User, and the safety page's own view shows the same
            // values.
            Press(Current(app), "Save");
            Assert.Equal(Taro, Stored());
            Assert.Equal(Taro, Shown(Find<SettingSafetyView>(safety)));

            // Starting the app again on the same folder acts as a restart that keeps the stored
            // profile.
            app = Device.Start(folder);
            Device.WaitFor(() => app.MainPage is MainPage, "the main page did not open");
            safety = OpenSafety(app, "SafetyPageNotify");
            Assert.Equal(Taro, Shown(Find<SettingSafetyView>(safety)));
            Assert.Equal(Get("Female"), Find<CornerRoundInput>(safety).Text);

            var settings = OpenSettings(app, safety);
            // Clear answers with the DataClear alert; only the Save that follows stores the empty
            // profile ("", 0, "", false, "").
            Assert.Equal(Get("DataClear"), Press(settings, "Clear"));
            Press(settings, "Save");
            Assert.Equal(("", 0, "", false, ""), Stored());
        }

        [Fact]
        public void PostingMyStatusWritesMyRecordAndASearchFindsItWithItsNote()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            App.User.ChangeInfo("Hanako Belre", 2, "090-1111", false, "Safe at home");
            var safety = OpenSafety(app, "SafetyPageNotify");
            // The register popup opens from the SafetyViewGoogle send button.
            Device.TapView(Send(safety, "SafetyViewGoogle"), () => PopupNavigation.Instance.PopupStack.Count > 0, "the tap did nothing");
            Assert.Equal(Get("PersonRegistrered"), Press(PopupNavigation.Instance.PopupStack[0], "Register"));
            Device.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0, "a popup stayed open");
            // The server writes posted PFIF to a .pfif.xml file beside its store, and the note's
            // record id is the person id followed by .1.
            Assert.Contains($"person.{App.User.PersonId}.1</pfif:note_record_id>", File.ReadAllText(Path.ChangeExtension(server.Store, ".pfif.xml")));

            MainLoop.Invoke(() => Device.Find<Button>(safety, b => b.Text == Get("SafetyPageFind")).SendClicked());
            // Typing part of the name in lower case is enough for the search to find the record.
            MainLoop.Invoke(() => Device.Find<CornerRoundEntry>(safety).Text = "hanako");
            Device.TapView(Find<ClickableLabel>(safety), () => Current(app) is FinderSearchListPage, "the tap did nothing");
            var list = Find<ListView>(Current(app));
            Assert.Equal("Hanako Belre (" + Get("Female") + ")", MainLoop.Invoke(() => Assert.Single(list.ItemsSource.Cast<PersonFinder.Person>()).NameAndSexString));
            MainLoop.Invoke(() => list.NotifyRowTapped(0, null));
            Device.WaitFor(() => Current(app) is FinderSearchInfoPage, "the person did not open");
            // The detail rows are keyed by the page's Japanese row labels, not by translation
            // keys.
            var rows = Find<ListView>(Current(app)).ItemsSource.Cast<KeyValuePair<string, string>>().ToDictionary(r => r.Key, r => r.Value);
            Assert.Equal(("Safe at home", "090-1111", Get("StatusIsNoteAuthor")), (rows["メモ"], rows["電話番号"], rows["安否"]));
        }

        [Fact]
        public void MailLineAndTwitterStartTheirIntentsWithMyLocation()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            App.User.ChangeInfo("Taro", 1, "", true, "");
            // The device host's location supplies the coordinates written into each message.
            Android.Runtime.DeviceHost.Location = (34.7, 135.5);
            var safety = OpenSafety(app, "SafetyPageNotify");
            DeviceEffects.Take();
            var lines = new List<string>();
            // Each tap waits until the effect log has reached n lines, so each button adds one
            // intent, and the final comparison checks that there are exactly three.
            foreach (var (key, n) in new[] { ("SafetyViewyMail", 1), ("SafetyViewyLine", 2), ("SafetyViewyTwitter", 3) })
                Device.TapView(Send(safety, key), () => { lines.AddRange(DeviceEffects.Take()); return lines.Count >= n; }, "no intent");
            // SafetySend with the name, then three newlines, then FormatSafetyNotification with
            // 34.7 and 135.5, then a final newline.
            var text = string.Format(Get("SafetySend"), "Taro") + "\n\n\n" + string.Format(Get("FormatSafetyNotification"), 34.7, 135.5) + "\n";
            // The mail intent prefixes the text with SafetySendMail and logs each newline as ⏎;
            // LINE escapes the text with EscapeDataString and Twitter with UrlEncode.
            Assert.Equal(new[]
            {
                $"intent: android.intent.action.SENDTO mailto: extra.EMAIL= extra.SUBJECT={Get("SafetyTitle")} extra.TEXT={(Get("SafetySendMail") + text).Replace("\n", "⏎")}",
                "intent: android.intent.action.VIEW line://msg/text/" + Uri.EscapeDataString(text),
                "intent: android.intent.action.VIEW https://twitter.com/intent/tweet?text=" + System.Net.WebUtility.UrlEncode(text),
            }, lines);
        }

        [Fact]
        public void WriteBufferMakesOnePersonAndItsNoteDatedInUtc()
        {
            Device.Start();
            XNamespace pfif = "http://zesty.ca/pfif/1.4";
            // Sex 3 is written as "other", and the name's XML special characters come back
            // unchanged after parsing.
            var xml = XDocument.Parse(new PersonFinder.PersonFinder().WriteBuffer("p1", "Taro & <Jiro>", 3, "090", "memo", "34.7\n135.5")).Root;
            string V(string record, string name) => (string)xml.Element(pfif + record).Element(pfif + name);
            Assert.Equal(("app.disaster.example/person.p1", "Taro & <Jiro>", "other", "app.disaster.example/person.p1.1", "memo", "34.7\n135.5"),
                (V("person", "person_record_id"), V("person", "full_name"), V("person", "sex"), V("note", "note_record_id"), V("note", "text"), V("note", "last_known_location")));
            // The entry date must fall within the last minute, and the expiry must be one calendar
            // month after it.
            var entry = DateTime.Parse(V("person", "entry_date")).ToUniversalTime();
            Assert.InRange(entry, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Equal(entry.AddMonths(1), DateTime.Parse(V("person", "expiry_date")).ToUniversalTime());
        }

        [Fact]
        public void ASearchReplyGivesPersonsWithTheirNotesTheLatestFirst()
        {
            Device.Start();
            var reply = new PersonFinder.PersonFinder().Search(@"<?xml version=""1.0""?><pfif:pfif xmlns:pfif=""http://zesty.ca/pfif/1.4"">
<pfif:person><pfif:full_name>A</pfif:full_name>
<pfif:note><pfif:entry_date>2024-01-02T00:00:00Z</pfif:entry_date><pfif:status>believed_alive</pfif:status></pfif:note>
<pfif:note><pfif:entry_date>2024-01-01T00:00:00Z</pfif:entry_date></pfif:note></pfif:person>
<pfif:person><pfif:full_name>B</pfif:full_name></pfif:person></pfif:pfif>");
            Assert.Equal(new[] { "A", "B" }, reply.Persons.Select(p => p.FullName));
            var a = reply.Persons[0];
            // Note is the 2024-01-02 entry, the later of A's two notes, and StatusString
            // translates believed_alive into StatusBelievedAlive.
            Assert.Equal((2, "2024-01-02T00:00:00Z", Get("StatusBelievedAlive")), (a.Notes.Count, a.Note.EntryDate, a.Note.StatusString));
            // B has no notes but still gives a Note, whose EntryDate is null.
            Assert.Null(reply.Persons[1].Note.EntryDate);
        }

        [Fact]
        public void ASearchWithANonPfifReplyOrNoServerEndsInTheMessage()
        {
            using var server = new Server();
            var app = StartUpTests.FirstLaunch(Device.NewFolder());
            var safety = OpenSafety(app, "SafetyPageFind");
            MainLoop.Invoke(() => Device.Find<CornerRoundEntry>(safety).Text = "taro");
            // an HTML page (the rest of the URL goes into its query), then a port with no server
            foreach (var url in new[] { Common.Constants.ApiUrl + "data/html/guide/en/1.html?", "http://127.0.0.1:9/" })
            {
                // With each URL in turn, the search ends in the DataNotFound alert, and the
                // loading popup then closes.
                Common.Constants.PersonFinderUrl = url;
                Device.TapView(Find<ClickableLabel>(safety), () => Screen.Dialogs.Count > 0, "the tap did nothing");
                Assert.Equal(Get("DataNotFound"), Device.WaitDialog().Message);
                // WaitDialog is called again to get the alert that is still open and answer it.
                Device.WaitDialog().Answer("OK");
                Device.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0, "the loading popup stayed open");
            }
            // The app stays on the safety page after both failed searches.
            Assert.IsType<SafetyPage>(Current(app));
        }
    }
}
