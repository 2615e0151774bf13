/*
 * Renders ClickableAbsoluteLayout with the press dimming of ClickableBaseRenderer. It returns the
 * view to full opacity whenever the element raises Clicked.
 */
using Android.Content;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;



[assembly: ExportRenderer(typeof(ClickableAbsoluteLayout), typeof(ClickableAbsoluteLayoutRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class ClickableAbsoluteLayoutRenderer : ClickableBaseRenderer<ClickableAbsoluteLayout, Android.Views.View>
    {
        public ClickableAbsoluteLayoutRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ClickableAbsoluteLayout> e)
        {
            base.OnElementChanged(e);
            var view = e.NewElement;
            if (view != null)
            {
                // A handler is added for each new element, so a click leaves the view fully opaque
                // whatever touch action came last; any exception while setting Alpha is swallowed.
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
