// Stand-in for Android.Runtime of Mono.Android, plus the device host: DeviceEffects (device effects as lines) and DeviceHost (boot).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Android.Runtime
{
    public static class DeviceEffects
    {
        static readonly List<string> lines = new List<string>();

        public static event Action<string> Reported;

        public static void Report(string line)
        {
            lock (lines)
            {
                lines.Add(line);
            }
            Reported?.Invoke(line);
        }

        /// <summary>The lines reported since the last call.</summary>
        public static List<string> Take()
        {
            lock (lines)
            {
                var taken = new List<string>(lines);
                lines.Clear();
                return taken;
            }
        }
    }

    /// <summary>Starts the device on a data folder, which becomes its HOME.</summary>
    public static class DeviceHost
    {
        static string dataFolder;

        /// <summary>Runs broadcasts and alarm deliveries on the app's main thread; the platform sets it.</summary>
        public static Action<Action> Post { get; set; } = action => ThreadPool.QueueUserWorkItem(_ =>
        {
            try { action(); }
            catch (Exception e) { DeviceEffects.Report($"crash: {e.GetType().Name}: {e.Message}"); }
        });

        public static string DataFolder => dataFolder ?? Environment.GetEnvironmentVariable("HOME");

        /// <summary>Where the device is (latitude, longitude; null: no fix); Boot puts it in the fixture's city.</summary>
        public static (double Latitude, double Longitude)? Location
        {
            get => Plugin.Geolocator.CrossGeolocator.Fix is { } p ? (p.Latitude, p.Longitude) : null;
            set => Plugin.Geolocator.CrossGeolocator.Fix = value is { } v ? new Plugin.Geolocator.Abstractions.Position(v.Latitude, v.Longitude) : null;
        }

        /// <summary>Whether the device's location service is on (Boot turns it on).</summary>
        public static bool LocationEnabled
        {
            get => Plugin.Geolocator.CrossGeolocator.Enabled;
            set => Plugin.Geolocator.CrossGeolocator.Enabled = value;
        }

        /// <summary>The compass heading in degrees; null (after Boot): the device has no compass.</summary>
        public static double? Heading { get; set; }

        /// <summary>
        /// Makes the folder the device's HOME (Personal = HOME/Documents, Templates = HOME/Templates,
        /// external storage = HOME/storage) and forgets all in-memory state of an earlier boot.
        /// </summary>
        public static void Boot(string folder)
        {
            dataFolder = Path.GetFullPath(folder);
            foreach (var sub in new[] { "Documents", "Templates", "storage/Download" })
                Directory.CreateDirectory(Path.Combine(dataFolder, sub));
            Environment.SetEnvironmentVariable("HOME", dataFolder);
            // Personal follows these before HOME; the device has none of its own.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Content.SharedPreferences.Reset();
            App.AlarmManager.Reset();
            Firebase.Iid.FirebaseInstanceId.Reset();
            Plugin.CurrentActivity.CrossCurrentActivity.Reset();
            DeviceEffects.Take();
            Location = (35.445, 139.645);
            LocationEnabled = true;
            Heading = null;
        }
    }
}
