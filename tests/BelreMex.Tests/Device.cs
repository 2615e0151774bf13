using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;
using BelreMex.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BelreMex.Tests
{
    /// <summary>Starts the Android head as the device stand-in does, and looks at and touches the screen.</summary>
    public static class Device
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        /// <summary>Exceptions that reached the main loop since the last start.</summary>
        static readonly List<Exception> Errors = new List<Exception>();

        static Device()
        {
            MainLoop.Unhandled += Errors.Add;
            DeviceHost.Post = MainLoop.Post;
        }

        public static string NewFolder() => Directory.CreateTempSubdirectory("belremex-device").FullName;

        /// <summary>Boots the device on a data folder (a new one: a fresh device) and launches MainActivity.</summary>
        public static App Start(string folder = null)
        {
            Errors.Clear();
            DeviceHost.Boot(folder ?? NewFolder());
            MainLoop.Invoke(() =>
            {
                var activity = new MainActivity();
                activity.PerformCreate(null);
                activity.PerformResume();
            });
            MainLoop.Invoke(Screen.Update);
            return (App)Application.Current;
        }

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            return All(root).OfType<T>().FirstOrDefault(e => match == null || match(e));
        }

        static IEnumerable<Element> All(Element root)
        {
            yield return root;
            var children = ((IElementController)root).LogicalChildren.AsEnumerable();
            if (root is ListView list)
            {
                var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                children = children.Concat(list.IsGroupingEnabled ? Enumerable.Range(0, rows.Count).SelectMany(g => rows.GetGroup(g)) : rows);
            }
            foreach (var child in children.ToList())
                foreach (var e in All(child)) yield return e;
        }

        /// <summary>
        /// Touches until what it does has happened (App.Processing refuses a touch within 0.3 s of
        /// the one before, as it would a user's).
        /// </summary>
        public static void Touch(Action touch, Func<bool> happened, string what)
        {
            var end = DateTime.UtcNow + Timeout;
            do MainLoop.Invoke(touch);
            while (!MainLoop.WaitFor(happened, TimeSpan.FromSeconds(0.4)) && DateTime.UtcNow < end);
            WaitFor(happened, what);
        }

        public static void Tap(Button button, Func<bool> happened) =>
            Touch(() => ((IButtonController)button).SendClicked(), happened, "the tap did nothing");

        /// <summary>Taps a view that has a tap gesture until what it does has happened.</summary>
        public static void TapView(View view, Func<bool> happened, string what) =>
            Touch(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view), happened, what);

        /// <summary>Taps the list's row whose item matches, as a touch on it does.</summary>
        public static void TapRow(ListView list, Func<object, bool> match)
        {
            MainLoop.Invoke(() =>
            {
                var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (int g = 0; g < (list.IsGroupingEnabled ? rows.Count : 1); g++)
                {
                    var group = list.IsGroupingEnabled ? rows.GetGroup(g) : rows;
                    for (int i = 0; i < group.Count; i++)
                    {
                        if (!match(group[i].BindingContext)) continue;
                        if (list.IsGroupingEnabled) list.NotifyRowTapped(g, i, group[i]);
                        else list.NotifyRowTapped(i, group[i]);
                        return;
                    }
                }
                throw new Xunit.Sdk.XunitException("no such row");
            });
        }

        public static Dialog WaitDialog()
        {
            Assert(MainLoop.WaitFor(() => Screen.Dialogs.Count > 0, Timeout), "no dialog opened");
            return MainLoop.Invoke(() => Screen.Dialogs.Last());
        }

        public static void WaitFor(Func<bool> condition, string what)
        {
            Assert(MainLoop.WaitFor(condition, Timeout), what);
        }

        static void Assert(bool condition, string what)
        {
            if (!condition) throw new Xunit.Sdk.XunitException(what + MainLoop.Invoke(() => $" (on {Screen.Shown.LastOrDefault()}"
                + string.Concat(Screen.Dialogs.Select(d => $", alert {d.Title}: {d.Message}")) + ")") + string.Concat(Errors.Select(e => "\n" + e)));
        }
    }
}
