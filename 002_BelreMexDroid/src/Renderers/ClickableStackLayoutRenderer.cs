/*
 * Renders ClickableStackLayout with the press dimming of ClickableBaseRenderer. It returns the
 * view to full opacity when the element raises Clicked.
 */
using Android.Content;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;



[assembly: ExportRenderer(typeof(ClickableStackLayout), typeof(ClickableStackLayoutRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class ClickableStackLayoutRenderer : ClickableBaseRenderer<ClickableStackLayout, Android.Views.View>
    {
        public ClickableStackLayoutRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ClickableStackLayout> e)
        {
            base.OnElementChanged(e);
            // NewElement is null when the renderer is being detached, so no handler is attached in
            // that case.
            var view = e.NewElement;
            if (view != null)
            {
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
