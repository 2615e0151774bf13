/*
 * Renders every Xamarin.Forms Editor on Android with the element's text colour and a transparent
 * background, which replaces the native EditText background drawable and with it the default
 * underline.
 */
using Android.Content;
using Android.Graphics;
using BelreMex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Editor), typeof(BorderlessEditorRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class BorderlessEditorRenderer : EditorRenderer
    {
        public BorderlessEditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // Control is null while no native view exists, and nothing is styled then.
            if (Control != null)
            {
                Control.SetTextColor(e.NewElement.TextColor.ToAndroid());
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }

    }
}
