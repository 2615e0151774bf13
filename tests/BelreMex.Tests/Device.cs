using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BelreMex.Configs;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BelreMex.Tests
{
    /// <summary>The headless platform with an empty store, and helpers to look at and touch the screen.</summary>
    public static class Device
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        /// <summary>Exceptions that reached the main loop since the last start.</summary>
        static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Starts a new App on an empty store.</summary>
        public static App Start()
        {
            if (!Forms.IsInitialized) MainLoop.Unhandled += Errors.Add;
            Forms.Init(null, null);
            Errors.Clear();
            DependencyService.RegisterSingleton<IDataStore>(new MemoryStore());
            DependencyService.RegisterSingleton<IDeviceInfo>(new TestDeviceInfo());
            var app = MainLoop.Invoke(() => new App());
            MainLoop.Invoke(Screen.Update);
            return app;
        }

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            return All(root).OfType<T>().FirstOrDefault(e => match == null || match(e));
        }

        static IEnumerable<Element> All(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren)
                foreach (var e in All(child)) yield return e;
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
            if (!condition) throw new Xunit.Sdk.XunitException(what + string.Concat(Errors.Select(e => "\n" + e)));
        }

        class MemoryStore : IDataStore
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();
            T Get<T>(string key, T def) => values.TryGetValue(key, out var v) ? (T)v : def;
            public string GetString(string key, string defValue) => Get(key, defValue) ?? "";
            public double GetDouble(string key, float defValue) => Get(key, (double)defValue);
            public int GetInt(string key, int defValue) => Get(key, defValue);
            public bool GetBool(string key, bool defValue) => Get(key, defValue);
            public bool SetString(string key, string value) { values[key] = value; return true; }
            public bool SetDouble(string key, double value) { values[key] = value; return true; }
            public bool SetInt(string key, int value) { values[key] = value; return true; }
            public bool SetBool(string key, bool value) { values[key] = value; return true; }
        }

        class TestDeviceInfo : IDeviceInfo
        {
            public DeviceInfo Get() => new DeviceInfo(2, "Android13", "Test", "1.0", "1", "test", 2.625f, "drawable-xxhdpi",
                411, 731, CultureInfo.InvariantCulture, true, true, false);
        }
    }
}
