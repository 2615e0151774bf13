// Stand-in for the small namespaces of Mono.Android: Android (Manifest, Resource), Android.Provider, Android.Net, Android.Util, Android.Animation.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
        }
    }

    public static class Resource
    {
        public static class Attribute
        {
            public const int StateEnabled = 16842910, StateChecked = 16842912, StatePressed = 16842919;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }

        // The device's screen: 411x731 dp at 2.625 (Xamarin.Forms.Platform.Android.Screen).
        internal static void Fill(DisplayMetrics metrics)
        {
            metrics.Density = 2.625f;
            metrics.WidthPixels = 1080;
            metrics.HeightPixels = 1920;
        }
    }

    /// <summary>
    /// Has no members here; Android's AttributeSet exposes the attributes of an inflated XML
    /// element, so nothing can be read from one.
    /// </summary>
    public interface IAttributeSet { }

    public class AndroidRuntimeException : System.Exception
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
}

namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object { }
}
