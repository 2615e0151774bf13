/*
 * Shows a StreetView element with the Maps SDK's StreetViewPanoramaView. Each new element gets a
 * panorama view created from a static, shared saved-state Bundle, and the panorama is requested
 * asynchronously. When it is ready, gestures are enabled and this renderer listens for location
 * changes. The element's latitude and longitude are then applied. Later coordinate changes go
 * through SetCoordinate on the main thread. Each location change sets the element's IsError. Touch
 * handling keeps an enclosing scroll container from taking the panorama's gestures.
 */
using System.ComponentModel;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(StreetView), typeof(StreetViewRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class StreetViewRenderer : ViewRenderer<StreetView, View>, IOnStreetViewPanoramaReadyCallback,
        StreetViewPanorama.IOnStreetViewPanoramaChangeListener
    {
        /// <summary>
        /// A static, write-only slot shared by all instances. Whatever was set last is passed to
        /// OnCreate of every panorama view created afterwards.
        /// </summary>
        public static Bundle Bundle
        {
            set { s_bundle = value; }
        }

        protected StreetView StreetView
        {
            get { return Element; }
        }

        private static Bundle s_bundle;
        private StreetViewPanoramaView panoramaView;

        private StreetViewPanorama streetPanorama;

        public StreetViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// A new panorama view is created for every non-null new element. OnCreate receives the
        /// shared bundle before the view becomes the native control.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<StreetView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            this.panoramaView = new StreetViewPanoramaView(this.Context);
            this.panoramaView.OnCreate(s_bundle);
            SetNativeControl(this.panoramaView);

            //ビューを中央寄せにする
            this.panoramaView.SetForegroundGravity(GravityFlags.Center);
            //重み１で横に並べて最大サイズにします
            this.panoramaView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.0f);

            // The result comes back through OnStreetViewPanoramaReady. Until then streetPanorama
            // stays null.
            this.panoramaView.GetStreetViewPanoramaAsync(this);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName.Equals(StreetView.LatitudeProperty.PropertyName) ||
                e.PropertyName.Equals(StreetView.LongitudeProperty.PropertyName))
            {
                SetCoordinate(StreetView.Latitude, StreetView.Longitude);
            }
        }

        /// <summary>
        /// Coordinate changes made before this point were ignored by SetCoordinate. Applying the
        /// element's current coordinates here keeps the first position from being lost.
        /// </summary>
        public void OnStreetViewPanoramaReady(StreetViewPanorama panorama)
        {
            this.streetPanorama = panorama;

            this.streetPanorama.UserNavigationEnabled = true;
            this.streetPanorama.StreetNamesEnabled = true;
            this.streetPanorama.PanningGesturesEnabled = true;
            this.streetPanorama.ZoomGesturesEnabled = true;

            this.streetPanorama.SetOnStreetViewPanoramaChangeListener(this);

            SetCoordinate(StreetView.Latitude, StreetView.Longitude);
        }

        /// <summary>
        /// Does nothing while the panorama is not ready yet.
        /// </summary>
        public void SetCoordinate(double latitude, double longitude)
        {
            //チラつく場合があるためメインスレッドで処理をする
            Device.BeginInvokeOnMainThread(() =>
           {
               if (this.streetPanorama == null)
               {
                   return;
               }
               this.streetPanorama.SetPosition(new LatLng(latitude, longitude));

           });
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the native panorama view before base cleanup, and only when disposing is
            // true.
            if (disposing && Control != null)
            {
                Control.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// こちらの内容を記述しないとStreetViewPanoramaが正常に動作しない。
        /// FragmentRender.csでは正常に動作するのだが、このPanoramaView内ではう
        /// まく制御されない。ScrollViewが縦スクロールを制御しているため、横方向を
        /// Tap後、横スクロールをしようとしても縦スクロールしかできないため、日々
        /// 制御するしかない
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // The request travels up to the ancestors, and a ViewGroup clears it at the start and
            // end of each gesture. It is therefore renewed on every Down and Move event.
            var action = e.Action;

            //日々の制御
            if (action == MotionEventActions.Down || action == MotionEventActions.Move)
                Parent.RequestDisallowInterceptTouchEvent(true);

            return base.DispatchTouchEvent(e);
        }

        /// <summary>
        /// A null location means no panorama exists at the requested position, which the element
        /// reports through IsError.
        /// </summary>
        public void OnStreetViewPanoramaChange(StreetViewPanoramaLocation location)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                StreetView.IsError = location == null;
            });
        }
    }
}
