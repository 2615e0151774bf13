// The device stand-in's console: prints the screen once the app settles and turns typed commands into touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Platform.Android;

namespace Device;

sealed class Shell
{
    // A command gets the rest of its line and says whether the screen should be printed after it.
    readonly Dictionary<string, Func<string, bool>> commands;
    readonly List<string> notes = new();
    Activity activity;
    DateTime lastActivity = DateTime.UtcNow;
    bool finished;

    public Shell()
    {
        commands = new()
        {
            ["tap"] = Tap,
            ["type"] = Type,
            ["back"] = Back,
            ["wait"] = Wait,
            ["drag"] = Drag,
            ["push"] = Push,
            // The app goes to the background, and comes back to the foreground.
            ["sleep"] = _ => { Touch(activity.PerformPause); return true; },
            ["resume"] = _ => { Touch(activity.PerformResume); return true; },
            ["map"] = MoveMap,
            ["area"] = Area,
            ["quit"] = _ => Quit(),
        };
        Screen.Changed += Stir;
        MainLoop.Unhandled += e => Note(Crash(e));
        DeviceEffects.Reported += line =>
        {
            finished |= line.StartsWith("finish:");
            Note(line);
        };
    }

    void Stir() => lastActivity = DateTime.UtcNow;

    void Note(string line)
    {
        lock (notes) notes.Add(line);
        Stir();
    }

    public static string Crash(Exception e)
    {
        while (e is TargetInvocationException or AggregateException && e.InnerException != null) e = e.InnerException;
        var at = e.StackTrace?.Split('\n').FirstOrDefault(l => l.Contains(" BelreMex."))?.Trim();
        return $"crash: {e.GetType().Name}: {e.Message}" + (at != null ? $" ({at})" : "");
    }

    public int Run(Activity started)
    {
        activity = started;
        Show();
        while (true)
        {
            Console.Write("> ");
            var line = Console.ReadLine()?.Trim() ?? "quit";
            if (Console.IsInputRedirected) Console.WriteLine(line);
            if (line.Length == 0) continue;
            int space = line.IndexOf(' ');
            var name = space < 0 ? line : line[..space];
            if (!commands.TryGetValue(name, out var command))
                Console.WriteLine($"unknown command \"{name}\"; commands: {string.Join(", ", commands.Keys)}");
            else if (command(space < 0 ? "" : line[(space + 1)..].Trim())) Show();
        }
    }

    // Waits until the screen has stayed the same for a moment (at most a few seconds), then prints.
    void Show()
    {
        var start = DateTime.UtcNow;
        string last = null;
        ScreenText screen;
        while (true)
        {
            Thread.Sleep(300);
            try
            {
                screen = MainLoop.Invoke(() =>
                {
                    Screen.Update();
                    return ScreenText.Read();
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(Crash(e));
                return;
            }
            var text = string.Join("\n", screen.Lines);
            if ((text == last && DateTime.UtcNow - lastActivity > TimeSpan.FromMilliseconds(300)) || DateTime.UtcNow - start > TimeSpan.FromSeconds(3)) break;
            last = text;
        }
        Console.WriteLine("┌" + new string('─', 47));
        foreach (var line in screen.Lines) Console.WriteLine("│ " + line);
        Console.WriteLine("└" + new string('─', 47));
        DeviceEffects.Take();
        lock (notes)
        {
            notes.ForEach(Console.WriteLine);
            notes.Clear();
        }
    }

    // Runs a touch on the main thread; what it throws there would end the app on a device.
    void Touch(Action touch)
    {
        try { MainLoop.Invoke(touch); }
        catch (Exception e) { Note(Crash(e)); }
    }

    bool Tap(string text)
    {
        text = Unquote(text);
        Target target = null;
        bool covered = false, closed = false;
        Touch(() =>
        {
            var screen = ScreenText.Read();
            // With a popup or dialog open, only the front one can be touched: the rest is behind its background.
            covered = screen.TopLayer >= screen.FrontLayers;
            target = Find(screen.Targets.Where(t => !covered || t.Layer == screen.TopLayer).OrderBy(t => t.Touch == null)
                .ThenBy(t => t.Rank).ThenByDescending(t => t.Layer), t => t.Texts, text);
            target?.Touch?.Invoke();
            // A touch on a popup's background closes it when the popup says so, as Rg.Plugins.Popup does.
            closed = target == null && covered && Screen.Dialogs.Count == 0
                && Screen.Shown.Last() is Rg.Plugins.Popup.Pages.PopupPage { CloseWhenBackgroundIsClicked: true };
            if (closed) Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        });
        if (closed) Console.WriteLine($"no \"{text}\" on the popup in front: the touch on its background closed it");
        else if (target == null) Console.WriteLine(covered ? $"no \"{text}\" on the popup or dialog in front" : $"no \"{text}\" on screen");
        else if (target.Touch == null) Console.WriteLine($"\"{text}\" is disabled");
        return target?.Touch != null || closed;
    }

    bool Type(string args)
    {
        // The field is the first word, or a "quoted phrase"; the rest of the line is the text.
        int end = args.StartsWith('"') ? args.IndexOf('"', 1) : args.IndexOf(' ');
        if (end < 0) end = args.Length;
        var field = args.StartsWith('"') ? args[1..end] : args[..end];
        var text = Unquote(args[Math.Min(args.Length, end + 1)..]);
        Field found = null;
        Touch(() =>
        {
            found = Find(ScreenText.Read().Fields, f => f.Names, field);
            switch (found?.View)
            {
                case Picker picker:
                    picker.SelectedIndex = picker.Items.IndexOf(Find(picker.Items, i => new[] { i }, text));
                    break;
                case InputView input:
                    input.Text = text;
                    if (input is Entry entry) entry.SendCompleted();
                    if (input is SearchBar search) search.OnSearchButtonPressed();
                    break;
            }
        });
        if (found == null) Console.WriteLine($"no field \"{field}\" on screen");
        return found != null;
    }

    // Moves the front map's camera as a user's pinch and drag would.
    bool MoveMap(string args)
    {
        var p = args.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(a => double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN).ToArray();
        if (p.Length != 3 || p.Any(double.IsNaN))
        {
            Console.WriteLine("usage: map <lat> <lng> <zoom>");
            return false;
        }
        bool found = false;
        Touch(() =>
        {
            var map = ScreenText.Read().Maps.LastOrDefault();
            found = map != null;
            map?.MoveCamera(CameraUpdateFactory.NewPositionZoom(new Position(p[0], p[1]), p[2]));
        });
        if (!found) Console.WriteLine("no map on screen");
        return found;
    }

    // Touches an area of a map, by its number on screen.
    bool Area(string number)
    {
        bool found = false;
        Touch(() =>
        {
            var areas = ScreenText.Read().Areas;
            found = int.TryParse(number, out var n) && n >= 1 && n <= areas.Count;
            if (found) areas[n - 1].SendTap();
        });
        if (!found) Console.WriteLine($"no area {number} on screen");
        return found;
    }

    bool Back(string _)
    {
        // An open alert or action sheet takes the back button first, and closes as its cancel button would.
        Touch(() =>
        {
            if (Screen.Dialogs.Count > 0) Screen.Dialogs.Last().Answer(null);
            else activity.OnBackPressed();
        });
        Show();
        if (finished || MainLoop.Invoke(() => Xamarin.Forms.Application.Current?.MainPage == null))
        {
            Console.WriteLine("the app has closed; the device stops");
            Quit();
        }
        return false;
    }

    // Delivers a push message with these data keys to the app's messaging service, as Firebase does
    // (on a worker thread): "push id=12 type=bousai_mail message=Heavy rain warning".
    bool Push(string keys)
    {
        var data = new Dictionary<string, string>();
        string last = null;
        foreach (var word in keys.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = word.IndexOf('=');
            if (eq > 0) data[last = word[..eq]] = word[(eq + 1)..];
            else if (last != null) data[last] += " " + word;
        }
        var service = Assembly.Load("BelreMex.Droid").GetTypes().Single(t => t.IsSubclassOf(typeof(Firebase.Messaging.FirebaseMessagingService)));
        try
        {
            System.Threading.Tasks.Task.Run(() => ((Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(service))
                .OnMessageReceived(new Firebase.Messaging.RemoteMessage(data))).Wait();
        }
        catch (Exception e)
        {
            Note(Crash(e));
        }
        return true;
    }

    // Drags a draggable view (≡ on screen) by dx, dy with the pan gesture, in steps as a finger does. As on Android,
    // each update's total is the finger's way so far less how far the touched view itself has moved under it.
    bool Drag(string args)
    {
        var a = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length != 3 || !double.TryParse(a[1], out var dx) || !double.TryParse(a[2], out var dy))
        {
            Console.WriteLine("usage: drag <id> <dx> <dy>");
            return false;
        }
        View view = null;
        Touch(() => view = ScreenText.Read().Draggables.GetValueOrDefault(a[0]));
        if (view == null)
        {
            Console.WriteLine($"no \"{a[0]}\" to drag on screen");
            return false;
        }
        var pan = view.GestureRecognizers.OfType<PanGestureRecognizer>().First();
        var start = MainLoop.Invoke(() => ScreenText.At(view));
        Touch(() => pan.SendPanStarted(view, 1));
        for (int step = 1; step <= 10; step++)
        {
            Thread.Sleep(20);
            Touch(() =>
            {
                var moved = ScreenText.At(view);
                pan.SendPan(view, dx * step / 10 - (moved.X - start.X), dy * step / 10 - (moved.Y - start.Y), 1);
            });
        }
        Thread.Sleep(100);
        Touch(() => pan.SendPanCompleted(view, 1));
        return true;
    }

    bool Wait(string seconds)
    {
        if (!double.TryParse(seconds, out var s) || s < 0)
        {
            Console.WriteLine("usage: wait <seconds>");
            return false;
        }
        Thread.Sleep(TimeSpan.FromSeconds(s));
        return true;
    }

    bool Quit()
    {
        Touch(activity.PerformPause);
        lock (notes) notes.ForEach(Console.WriteLine);
        Environment.Exit(0);
        return false;
    }

    static string Unquote(string s)
    {
        s = s.Trim();
        return s.Length > 1 && s[0] == '"' && s[^1] == '"' ? s[1..^1] : s;
    }

    static bool Matches(string shown, string wanted, bool exact) => shown != null &&
        (exact ? shown.Trim() == wanted : shown.Contains(wanted, StringComparison.OrdinalIgnoreCase));

    // The first thing showing exactly the text, else the first whose text contains it (ignoring case).
    static T Find<T>(IEnumerable<T> things, Func<T, IEnumerable<string>> texts, string wanted) where T : class
    {
        var list = things.ToList();
        return list.FirstOrDefault(t => texts(t).Any(s => Matches(s, wanted, true)))
            ?? list.FirstOrDefault(t => texts(t).Any(s => Matches(s, wanted, false)));
    }
}
