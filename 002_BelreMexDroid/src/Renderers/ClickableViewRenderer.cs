/*
 * Renders ClickableView with ClickableBaseRenderer's half-opacity press state. It resets opacity
 * to 1 on every Clicked event.
 */
using Android.Content;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ClickableView), typeof(ClickableViewRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class ClickableViewRenderer : ClickableBaseRenderer<ClickableView, Android.Views.View>
    {
        public ClickableViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ClickableView> e)
        {
            base.OnElementChanged(e);
            var view = e.NewElement;
            if (view != null)
            {
                // The reset runs inside try/catch, so a failure while setting Alpha is dropped
                // silently.
                view.Clicked += (s, args) =>
                {
                    try
                    {
                        Alpha = 1f;
                    }
                    catch
                    {
                    }
                };
            }
        }
    }
}
