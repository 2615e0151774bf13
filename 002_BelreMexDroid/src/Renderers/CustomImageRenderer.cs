/*
 * Tints CustomImage on Android by putting a colour filter built from ImageColor on the native
 * image view. The filter is applied when the element is attached, and again with a redraw whenever
 * ImageColor changes. Transparent counts as no tint and clears any filter.
 */
using Android.Content;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomImage), typeof(CustomImageRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class CustomImageRenderer : ImageRenderer
    {
        public CustomImageRenderer(Context context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Image> e)
        {
            base.OnElementChanged(e);
            SetImageColor();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == CustomImage.ImageColorProperty.PropertyName)
            {
                SetImageColor();
                Invalidate();
            }
        }
        private void SetImageColor()
        {
            var element = (CustomImage)Element;
            // For example, ImageColor Red sets a red filter, and switching back to Transparent
            // clears it.
            if (Control != null && element.ImageColor != Color.Transparent)
            {
                Control.SetColorFilter(element.ImageColor.ToAndroid());
            }
            else if (element.ImageColor == Color.Transparent)
            {
                Control.ClearColorFilter();
            }
        }
    }
}
