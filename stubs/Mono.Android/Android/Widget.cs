// Stand-in for Android.Widget of Mono.Android: widgets keep their state; a toast is reported as a device line.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        /// <summary>
        /// The color is dropped; Android's TextView repaints its text in it.
        /// </summary>
        public void SetTextColor(Color color) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }

        public bool Checked { get; set; }
        public ColorStateList ButtonTintList { get; set; }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public void SetColorFilter(Color color) { }
        public void ClearColorFilter() { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class GridView : ViewGroup
    {
        public GridView(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public float Weight;

            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
        }
    }

    /// <summary>
    /// Only Short is defined, and MakeText ignores the duration; Mono.Android's ToastLength also
    /// has Long.
    /// </summary>
    public enum ToastLength { Short = 0 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        // The context may be null here.
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => DeviceEffects.Report("toast: " + text);
    }
}
