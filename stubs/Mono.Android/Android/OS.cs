// Stand-in for Android.OS of Mono.Android: the device is Android 13 (API 33).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutDouble(string key, double value) => values[key] = value;
        public void PutStringArray(string key, string[] value) => values[key] = value;

        // Like Android, a missing key or a value of another type gives the default.
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public double GetDouble(string key, double defaultValue = 0) => values.TryGetValue(key, out var v) && v is double d ? d : defaultValue;

        internal IEnumerable<string> Describe() =>
            values.Select(p => p.Key + "=" + (p.Value is string[] a ? string.Join(",", a) : Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture)));

        internal void PutAll(Bundle other)
        {
            foreach (var (key, value) in other.values) values[key] = value;
        }
    }

    public static class Build
    {
        /// <summary>
        /// Fixed values here; on a device these report that device's maker, model and Android
        /// version.
        /// </summary>
        public static string Manufacturer => "BelreMex";
        public static string Model => "Device";

        public static class VERSION
        {
            public static string Release => "13";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes { Kitkat = 19, P = 28, Tiramisu = 33 }

    public static class Environment
    {
        /// <summary>HOME/storage of the device's data folder; DeviceHost.Boot makes it and its Download folder.</summary>
        public static Java.IO.File ExternalStorageDirectory =>
            new Java.IO.File(System.IO.Path.Combine(Runtime.DeviceHost.DataFolder, "storage"));
    }

    public class Handler : Java.Lang.Object { }
}
