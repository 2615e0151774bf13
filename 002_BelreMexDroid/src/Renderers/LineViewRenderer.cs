/*
 * Draws a LineView as a horizontal dashed line on a custom Android view. The renderer builds one
 * DroidLineView for the first element and copies LineColor and Dot onto it. Every later property
 * change copies both again and redraws. DroidLineView draws the line along its top edge, 2 pixels
 * thick, in dashes and gaps that are each Dot pixels long. The line's length is the display width.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(LineView), typeof(LineViewRenderer))]
namespace BelreMex.Droid.Renderers
{
    /// <summary>
    /// LineColor and Dot are copied into the native view when it is created, and again with a
    /// redraw whenever a property changes.
    /// </summary>
    public class LineViewRenderer : ViewRenderer<LineView, DroidLineView>
    {
        public LineViewRenderer(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Both values are copied whatever property changed, so adding a property to LineView needs
        /// no extra case here.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null)
            {
                Control.FillColr = Element.LineColor;
                Control.Dot = Element.Dot;
                Control.Invalidate();
            }
            Invalidate();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<LineView> e)
        {
            base.OnElementChanged(e);

            // The native view is created only for the first element. A renderer reused with a new
            // element keeps its existing view.
            if (e.OldElement != null || Element == null)
                return;


            // Screen density is handed to the view for its Resize helpers. Drawing itself works in
            // raw pixels.
            var view = new DroidLineView(Resources.DisplayMetrics.Density, Context)
            {
                FillColr = base.Element.LineColor,
                Dot = base.Element.Dot
            };

            SetNativeControl(view);
        }
    }

    public class DroidLineView : Android.Views.View
    {
        public Xamarin.Forms.Color FillColr { get; set; }
        public int Dot { get; set; }

        private readonly float density;

        public DroidLineView(float density, Context context) : base(context)
        {
            this.density = density;
        }

        public DroidLineView(float density, Context context, IAttributeSet attributes) : base(context, attributes)
        {
            this.density = density;
        }

        public DroidLineView(float density, Context context, IAttributeSet attributes, int defStyle)
            : base(context, attributes, defStyle)
        {
            this.density = density;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            this.DrawDashedLine(canvas);
        }

        /// <summary>
        /// For example, Dot = 6 gives 6-pixel dashes with 6-pixel gaps. Phase 0 makes the line
        /// start with a dash at x = 0.
        /// </summary>
        private void DrawDashedLine(Canvas canvas)
        {
            int interval = Dot;
            Android.Graphics.Color color = FillColr.ToAndroid();
            // The end point comes from the whole display width in pixels, not from this view's own
            // width.
            var width = this.GetWindowWidth();

            using (var paint = new Paint())
            {
                // 太さ
                paint.StrokeWidth = 2;

                // 色
                paint.Color = color;

                float[] intervals = { interval, interval };
                paint.SetPathEffect(new DashPathEffect(intervals, 0));

                //線を引く
                canvas.DrawLine(0, 0, width, 0, paint);
            }
        }

        /// <summary>
        /// Relies on CrossCurrentActivity having a current Activity when the view draws.
        /// </summary>
        private int GetWindowWidth()
        {
            DisplayMetrics metrics = new DisplayMetrics();
            CrossCurrentActivity.Current.Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            return metrics.WidthPixels;
        }

        /// <summary>
        /// Converts a dp value to pixels. For example, 10 at density 2.0 gives 20.
        /// </summary>
        private float Resize(float input)
        {
            return input * density;
        }

        private float Resize(double input)
        {
            return Resize((float)input);
        }


    }
}
