/*
 * Renders every Xamarin.Forms Entry on Android with the element's text colour and a transparent
 * background in place of the native field's underline. It also turns off both scrollbars on the
 * renderer's first child view.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using BelreMex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(BorderlessEntryRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class BorderlessEntryRenderer : EntryRenderer
    {
        public BorderlessEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetTextColor(e.NewElement.TextColor.ToAndroid());
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                // The scrollbar flags are set on the renderer's first native child view rather
                // than through Control.
                GetChildAt(0).HorizontalScrollBarEnabled = false;
                GetChildAt(0).VerticalScrollBarEnabled = false;
            }
        }

    }
}
