// Stand-in for Android.App of Mono.Android: app context, activities (driven by the device stand-in), services, and an AlarmManager that really delivers.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Application : Context
    {
        static readonly Application app = new Application();

        public static Context Context => app;
    }

    public class Activity : Context
    {
        public IWindowManager WindowManager { get; } = new DeviceWindowManager();
        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }

        // Not handled by the app: Android closes the activity.
        public virtual void OnBackPressed() => DeviceEffects.Report($"finish: {GetType().Name}");

        bool resumed;

        // Host entry points: the device stand-in drives the activity's life cycle through these
        // (like Android, resume and pause only when the activity is not already in that state).
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformResume() { if (!resumed) { resumed = true; OnResume(); } }
        public void PerformPause() { if (resumed) { resumed = false; OnPause(); } }
    }

    public class Service : Context { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
    }

    [Flags]
    public enum PendingIntentFlags { CancelCurrent = 268435456 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(int requestCode, Intent intent) { Intent = intent; Key = $"{requestCode}|{intent.Identity}"; }

        internal Intent Intent { get; }
        internal string Key { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var pending = new PendingIntent(requestCode, intent);
            // Cancelling the earlier equal PendingIntent also drops an alarm set with it.
            if (flags.HasFlag(PendingIntentFlags.CancelCurrent)) AlarmManager.Cancel(pending.Key);
            return pending;
        }
    }

    public enum AlarmType { RtcWakeup = 0 }

    public class AlarmManager : Java.Lang.Object
    {
        internal static readonly AlarmManager Instance = new AlarmManager();
        static readonly Dictionary<string, Timer> alarms = new Dictionary<string, Timer>();

        /// <summary>At triggerAtMillis (Unix ms; at once if past) the intent's receiver gets OnReceive, through DeviceHost.Post.</summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            var at = DateTimeOffset.FromUnixTimeMilliseconds(Math.Clamp(triggerAtMillis, 0, 253402300799999));
            DeviceEffects.Report($"alarm: {operation.Intent.Describe()} at {at:u}");
            // The alarm fires at the given moment, without slack; on Android since API 19, Set is
            // inexact and the system may deliver it later to batch alarms.
            var delay = Math.Clamp(triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), 0, uint.MaxValue - 1L);
            lock (alarms)
            {
                Cancel(operation.Key); // an alarm set with an equal PendingIntent is replaced
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    lock (alarms)
                    {
                        if (!alarms.TryGetValue(operation.Key, out var current) || current != timer) return;
                        alarms.Remove(operation.Key);
                        timer.Dispose();
                    }
                    DeviceHost.Post(() => Deliver(operation.Intent));
                });
                alarms[operation.Key] = timer;
                timer.Change(delay, Timeout.Infinite);
            }
        }

        static void Deliver(Intent intent)
        {
            // An intent that names only an action reaches no receiver here, while Android delivers
            // a broadcast to every receiver whose filter matches it.
            if (intent.ComponentType == null) return;
            var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.ComponentType);
            receiver.OnReceive(Application.Context, intent);
        }

        internal static void Cancel(string key)
        {
            lock (alarms)
            {
                if (alarms.Remove(key, out var timer)) timer.Dispose();
            }
        }

        internal static void Reset()
        {
            lock (alarms)
            {
                foreach (var timer in alarms.Values) timer.Dispose();
                alarms.Clear();
            }
        }
    }
}
