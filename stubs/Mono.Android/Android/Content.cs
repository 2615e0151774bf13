// Stand-in for Android.Content (+ .PM, .Res) of Mono.Android: one app context; manifest and assets next to the assembly, preferences in HOME.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm", CameraService = "camera", SensorService = "sensor";

        public Context ApplicationContext => Application.Context;
        /// <summary>
        /// Null when no AndroidManifest.xml sits next to the running assembly, whereas on Android
        /// the package name is always there.
        /// </summary>
        public string PackageName => PackageManager.Attribute("package");
        public PackageManager PackageManager => PackageManager.Instance;
        public Resources Resources => Resources.Instance;
        public AssetManager Assets => AssetManager.Instance;

        /// <summary>
        /// Only the alarm, camera and sensor services are known here; any other name gives null,
        /// including services Android serves, such as location or connectivity.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            AlarmService => AlarmManager.Instance,
            CameraService => new Android.Hardware.Camera2.CameraManager(),
            SensorService => Android.Hardware.SensorManager.Instance,
            _ => null,
        };

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public void StartActivity(Intent intent)
        {
            // As on Android: from outside an activity the intent must start a new task.
            if (!(this is Activity) && (intent.Flags & ActivityFlags.NewTask) == 0)
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            // The intent is only reported: no activity starts, and an intent that nothing can
            // handle does not throw ActivityNotFoundException as it does on Android.
            DeviceEffects.Report("intent: " + intent.Describe(true));
        }

        public void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) =>
            DeviceEffects.Report($"grant: {toPackage} {uri}");

        /// <summary>
        /// Every permission is granted at once; on Android a dangerous permission such as the
        /// camera stays Denied until the user grants it.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW", ActionSendto = "android.intent.action.SENDTO";
        public const string ExtraEmail = "android.intent.extra.EMAIL", ExtraSubject = "android.intent.extra.SUBJECT", ExtraText = "android.intent.extra.TEXT";

        readonly Bundle extras = new Bundle();

        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; }
        /// <summary>The component the intent is for (the class given to the constructor).</summary>
        public System.Type ComponentType { get; }
        public Android.Net.Uri Data { get; private set; }
        /// <summary>The MIME type, as on Android.</summary>
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent PutExtras(Bundle bundle) { extras.PutAll(bundle); return this; }
        public Intent PutExtra(string name, string value) { extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { extras.PutStringArray(name, value); return this; }
        public string GetStringExtra(string name) => extras.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras.GetInt(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => extras.GetDouble(name, defaultValue);

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        // The action, data and type, and with extras their name=value (extra.SUBJECT=...), on one line.
        internal string Describe(bool withExtras = false) => string.Join(" ", new[] { Action ?? ComponentType?.FullName, Data?.ToString(), Type }
            .Concat(withExtras ? extras.Describe().Select(e => e.Replace("android.intent.", "").Replace("\n", "⏎")) : new string[0])
            .Where(s => !string.IsNullOrEmpty(s)));

        // Android's filterEquals: what makes two PendingIntents the same.
        internal string Identity => $"{Action}|{ComponentType?.AssemblyQualifiedName}|{Data}|{Type}";
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1, GrantWriteUriPermission = 2, GrantPrefixUriPermission = 128,
        ClearWhenTaskReset = 524288, NewTask = 268435456, NoHistory = 1073741824,
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public enum FileCreationMode { Private = 0 }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    /// <summary>One store per name, kept in HOME/shared_prefs/NAME.json as key: [type, value].</summary>
    class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> stores = new Dictionary<string, SharedPreferences>();

        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        SharedPreferences(string file)
        {
            this.file = file;
            if (!System.IO.File.Exists(file)) return;
            foreach (var (key, entry) in JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(file)))
            {
                var v = entry[1];
                values[key] = entry[0] switch
                {
                    "float" => float.Parse(v, CultureInfo.InvariantCulture),
                    "int" => int.Parse(v, CultureInfo.InvariantCulture),
                    "boolean" => bool.Parse(v),
                    _ => (object)v,
                };
            }
        }

        internal static ISharedPreferences Get(string name)
        {
            lock (stores)
            {
                if (!stores.TryGetValue(name, out var store))
                    stores[name] = store = new SharedPreferences(Path.Combine(DeviceHost.DataFolder, "shared_prefs", name + ".json"));
                return store;
            }
        }

        internal static void Reset() { lock (stores) stores.Clear(); }

        // Like Android, a value of another type under the key is a ClassCastException.
        T Read<T>(string key, T defValue)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out var value)) return defValue;
                return value is T t ? t : throw new InvalidCastException($"{value.GetType().Name} cannot be cast to {typeof(T).Name}");
            }
        }

        public string GetString(string key, string defValue) => Read(key, defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences store;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            internal Editor(SharedPreferences store) { this.store = store; }

            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutFloat(string key, float value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }

            public bool Commit()
            {
                lock (store.values)
                {
                    foreach (var (key, value) in changes)
                    {
                        if (value == null) store.values.Remove(key); // PutString(key, null) removes the key
                        else store.values[key] = value;
                    }
                    var json = store.values.ToDictionary(e => e.Key, e => e.Value switch
                    {
                        float f => new[] { "float", f.ToString("R", CultureInfo.InvariantCulture) },
                        int i => new[] { "int", i.ToString(CultureInfo.InvariantCulture) },
                        bool b => new[] { "boolean", b.ToString() },
                        _ => new[] { "string", (string)e.Value },
                    });
                    Directory.CreateDirectory(Path.GetDirectoryName(store.file));
                    System.IO.File.WriteAllText(store.file + ".tmp", JsonSerializer.Serialize(json));
                    System.IO.File.Move(store.file + ".tmp", store.file, true);
                }
                changes.Clear();
                // A failed write throws out of Commit rather than giving false as on Android.
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureSensorCompass = "android.hardware.sensor.compass";
        public const string FeatureSensorAccelerometer = "android.hardware.sensor.accelerometer";

        internal static readonly PackageManager Instance = new PackageManager();

        // The <manifest> element of AndroidManifest.xml next to the running assembly.
        static readonly Lazy<System.Xml.Linq.XElement> manifest = new Lazy<System.Xml.Linq.XElement>(() =>
        {
            var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            return System.IO.File.Exists(path) ? System.Xml.Linq.XDocument.Load(path).Root : null;
        });

        internal static string Attribute(string name, string ns = "")
        {
            return manifest.Value?.Attribute(System.Xml.Linq.XName.Get(name, ns))?.Value;
        }

        /// <summary>
        /// The package name and flags are ignored, so any name gets this app's manifest versions;
        /// Android throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            const string android = "http://schemas.android.com/apk/res/android";
            int.TryParse(Attribute("versionCode", android), out var code);
            return new PackageInfo { VersionName = Attribute("versionName", android), VersionCode = code, LongVersionCode = code };
        }

        /// <summary>
        /// The accelerometer is always present, the compass only while DeviceHost.Heading is set,
        /// and every other feature is missing, whatever a real device has.
        /// </summary>
        public bool HasSystemFeature(string name) => name == FeatureSensorCompass ? DeviceHost.Heading != null : name == FeatureSensorAccelerometer;

        /// <summary>
        /// Always empty, so code that checks for an app able to handle the intent finds none;
        /// Android lists the matching activities.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
        public long LongVersionCode { get; internal set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }

    [Flags]
    public enum PackageInfoFlags { MatchDefaultOnly = 65536 }

    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics
        {
            get
            {
                var metrics = new Android.Util.DisplayMetrics();
                Android.Util.DisplayMetrics.Fill(metrics);
                return metrics;
            }
        }

        /// <summary>The id of Resource.{Type}.{name} in the app's generated Resource class; 0 if there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is ignored and the name is taken as a bare field name, so a full
            // "package:type/entry" name, which Android accepts, gives 0.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(defType)) return 0;
            var nested = char.ToUpperInvariant(defType[0]) + defType.Substring(1);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var resource in types.Where(t => t.Name == "Resource" && !t.IsNested))
                {
                    var field = resource.GetNestedType(nested, BindingFlags.Public | BindingFlags.NonPublic)?
                        .GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                    if (field?.GetValue(null) is int id) return id;
                }
            }
            return 0;
        }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        /// <summary>Assets/NAME next to the running assembly.</summary>
        public Stream Open(string fileName) => System.IO.File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));

        public AssetFileDescriptor OpenFd(string fileName)
        {
            // The file is opened only to read its length; the descriptor holds no open file,
            // unlike Android's, which must be closed and fails for compressed assets.
            using var stream = Open(fileName);
            return new AssetFileDescriptor(fileName, stream.Length);
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(string name, long length) { Name = name; Length = length; }

        internal string Name { get; }
        public long Length { get; }
    }

    public class ColorStateList : Java.Lang.Object
    {
        /// <summary>
        /// The states and colors are dropped, so the list carries no color for any state; Android's
        /// keeps them and picks a color by the view's state.
        /// </summary>
        public ColorStateList(int[][] states, int[] colors) { }
    }
}
