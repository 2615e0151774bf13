// Stand-in for Xamarin.GooglePlayServices (Tasks; Maps' Street View, compile-level: the panorama never becomes ready).
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(System.Threading.Tasks.Task<object> inner) { Inner = inner; }

        internal System.Threading.Tasks.Task<object> Inner { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static async System.Threading.Tasks.Task<T> AsAsync<T>(this Android.Gms.Tasks.Task task) where T : class =>
            (T)await task.Inner;
    }
}

namespace Android.Gms.Maps
{
    public interface IOnStreetViewPanoramaReadyCallback
    {
        void OnStreetViewPanoramaReady(StreetViewPanorama panorama);
    }

    public sealed class StreetViewPanorama : Java.Lang.Object
    {
        StreetViewPanorama() { }

        public bool UserNavigationEnabled { get; set; }
        public bool StreetNamesEnabled { get; set; }
        public bool PanningGesturesEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; }

        public void SetOnStreetViewPanoramaChangeListener(IOnStreetViewPanoramaChangeListener listener) { }
        /// <summary>
        /// The position is dropped; the Maps SDK moves to the nearest panorama there and reports it
        /// to the change listener.
        /// </summary>
        public void SetPosition(Model.LatLng position) { }

        public interface IOnStreetViewPanoramaChangeListener
        {
            void OnStreetViewPanoramaChange(Model.StreetViewPanoramaLocation location);
        }
    }

    public class StreetViewPanoramaView : FrameLayout
    {
        public StreetViewPanoramaView(Context context) : base(context) { }

        public void OnCreate(Bundle savedInstanceState) { }
        public void GetStreetViewPanoramaAsync(IOnStreetViewPanoramaReadyCallback callback) { }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public sealed class StreetViewPanoramaLocation : Java.Lang.Object
    {
        StreetViewPanoramaLocation() { }
    }
}
