/*
 * Tests the tool pages (buzzer, torch, flashing light, SOS flash) by recording each line raised
 * through DeviceEffects.Reported, together with a Stopwatch time, and then checking the order and
 * spacing of the sound, torch and brightness lines. Each test instance starts a new Server and
 * completes FirstLaunch on a fresh folder in its field initializers. It subscribes Record in the
 * constructor, and Dispose unsubscribes and stops the server. Open taps a main-page button by
 * ClassId and keeps the modal page it pushes. TapCircle taps that page's ClickableView until the
 * page leaves the modal stack. Sleep and resume are driven through PerformPause and PerformResume
 * on the current Android activity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.Runtime;
using BelreMex.Pages.Components;
using BelreMex.Services;
using BelreMex.Views;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BelreMex.Tests
{
    public class ToolTests : IDisposable
    {
        /// <summary>
        /// Declared before app because field initializers run in order: the Server, and the URLs it
        /// sets, must exist when FirstLaunch runs.
        /// </summary>
        readonly Server server = new Server();
        readonly App app = StartUpTests.FirstLaunch(Device.NewFolder());
        readonly Stopwatch clock = Stopwatch.StartNew();
        // The device effects since the tool's page was opened, with their times (ms).
        readonly List<(long At, string Line)> effects = new List<(long, string)>();
        /// <summary>
        /// The modal page pushed by the last Open, which Closed and TapCircle check against.
        /// </summary>
        Page page;

        public ToolTests() => DeviceEffects.Reported += Record;

        void Record(string line)
        {
            // Record adds to the list and the readers read it under the same lock, because lines
            // can arrive while a test is reading.
            lock (effects) effects.Add((clock.ElapsedMilliseconds, line));
        }

        List<string> Lines(string kind = "")
        {
            // Keeps the lines that start with kind; the default empty prefix keeps all of them, so
            // Lines("torch") keeps "torch: on" but drops "brightness: 0.4".
            lock (effects) return effects.Select(e => e.Line).Where(l => l.StartsWith(kind)).ToList();
        }

        void Open(string classId)
        {
            var button = MainLoop.Invoke(() => Device.Find<CornerRoundButton>(app.MainPage, b => b.ClassId == classId));
            Device.Tap(button, () => app.MainPage.Navigation.ModalStack.Count > 0);
            // The last entry on the modal stack is the tool page that was just pushed.
            page = MainLoop.Invoke(() => app.MainPage.Navigation.ModalStack.Last());
        }

        bool Closed() => !app.MainPage.Navigation.ModalStack.Contains(page);

        void TapCircle()
        {
            var circle = MainLoop.Invoke(() => Device.Find<ClickableView>(page));
            var end = DateTime.UtcNow + Device.Timeout;
            // The tap is sent again every 0.4 s until the page leaves the modal stack or
            // Device.Timeout passes, so a single ignored tap does not fail the test.
            do MainLoop.Invoke(() => ((TapGestureRecognizer)circle.GestureRecognizers[0]).SendTapped(circle));
            while (!MainLoop.WaitFor(Closed, TimeSpan.FromSeconds(0.4)) && DateTime.UtcNow < end);
        }

        /// <summary>
        /// Succeeds once at least count lines start with kind, and otherwise fails with the
        /// message.
        /// </summary>
        void WaitFor(int count, string kind) => Device.WaitFor(() => Lines(kind).Count >= count, $"fewer than {count} {kind}");

        [Fact]
        public void BuzzerPlaysUntilTheCircleIsTapped()
        {
            Open("Buzzer");
            WaitFor(1, "sound");
            TapCircle();
            // Exactly two sound lines: the looping start, then the stop caused by the tap.
            Assert.Equal(new[] { "sound: playing buzzer.mp3 (loop)", "sound: stopped" }, Lines("sound"));
        }

        [Fact]
        public void BuzzerStopsWhenTheAppSleepsAndItsPageClosesOnResume()
        {
            Open("Buzzer");
            WaitFor(1, "sound");
            // Pausing the activity must stop the sound at once, but the page stays open until
            // resume.
            MainLoop.Invoke(CrossCurrentActivity.Current.Activity.PerformPause);
            Assert.Equal("sound: stopped", Lines("sound").Last());
            Assert.False(MainLoop.Invoke(Closed));
            MainLoop.Invoke(CrossCurrentActivity.Current.Activity.PerformResume);
            Device.WaitFor(Closed, "the buzzer page stayed open");
            // Still two sound lines after resume, so the buzzer did not start again.
            Assert.Equal(2, Lines("sound").Count);
        }

        [Fact]
        public void TorchIsOnWhileShownAndClosingTurnsItOffAndRestoresTheBrightness()
        {
            MainLoop.Invoke(() => DependencyService.Get<IFlashLight>().SetBrightness(0.4f));
            Open("Torch");
            WaitFor(1, "torch");
            TapCircle();
            // With 0.4 set beforehand, every effect line must match this list; the second
            // brightness line is the 0.4 level reported again when the page closes.
            Assert.Equal(new[] { "brightness: 0.4", "torch: on", "brightness: 0.4", "torch: off" }, Lines());
        }

        [Fact]
        public void FlashingLightTogglesEvery200MsStopsOnSleepAndGoesOnFromOffOnResume()
        {
            Open("FlashLight");
            // Six torch lines give five intervals for the timing check.
            WaitFor(6, "torch");
            MainLoop.Invoke(CrossCurrentActivity.Current.Activity.PerformPause);
            var atSleep = Lines("torch");
            Assert.Equal("torch: off", atSleep.Last());
            List<long> times;
            lock (effects) times = effects.Where(e => e.Line.StartsWith("torch")).Select(e => e.At).ToList();
            // Average interval: if times[5] - times[0] is 1000 ms, then 1000 / 5 = 200 ms, which
            // lies inside 180–400.
            Assert.InRange((times[5] - times[0]) / 5, 180, 400);
            // No new torch lines during 600 ms shows that the blinking stopped on pause.
            Thread.Sleep(600);
            Assert.Equal(atSleep, Lines("torch"));

            MainLoop.Invoke(CrossCurrentActivity.Current.Activity.PerformResume);
            WaitFor(atSleep.Count + 2, "torch");
            // The first two lines after resume must be on, then off.
            Assert.Equal(new[] { "torch: on", "torch: off" }, Lines("torch").Skip(atSleep.Count).Take(2));
        }

        [Fact]
        public void SosFlashRunsTheShortLongShortCycleAndStopsOnClose()
        {
            Open("SosFlash");
            // 19 torch lines give 18 steps: 0–5 short, 6–10 long, 11–16 short, and 17 the pause.
            WaitFor(19, "torch");
            TapCircle();
            List<(long At, string Line)> torch;
            lock (effects) torch = effects.Where(e => e.Line.StartsWith("torch")).ToList();
            // How long each state lasted: three short flashes, three long, three short, then the
            // pause (medians, as a busy main loop can only make a step later).
            var steps = torch.Take(19).Zip(torch.Skip(1), (a, b) => b.At - a.At).ToList();
            // The median is the element at count / 2 after sorting: the third of five, or the
            // fourth of six.
            long Median(int from, int count) => steps.Skip(from).Take(count).OrderBy(d => d).ElementAt(count / 2);
            Assert.InRange(Median(0, 6), 150, 450);
            Assert.InRange(Median(6, 5), 550, 950);
            Assert.InRange(Median(11, 6), 150, 450);
            Assert.True(steps[17] > Median(6, 5), "no pause after the cycle");
            // Lines at even indexes must be on and lines at odd indexes off, so the states
            // alternate starting with on.
            Assert.All(torch.Take(19).Select((t, i) => (t, i)), x => Assert.Equal(x.i % 2 == 0 ? "torch: on" : "torch: off", x.t.Line));
            Assert.Equal("torch: off", torch.Last().Line);
            var count = torch.Count;
            // No torch lines during 1.2 s after closing shows that the cycle stopped.
            Thread.Sleep(1200);
            Assert.Equal(count, Lines("torch").Count);
        }

        public void Dispose()
        {
            // Removing the handler stops this instance from receiving effects once its test has
            // ended.
            DeviceEffects.Reported -= Record;
            server.Dispose();
        }
    }
}
