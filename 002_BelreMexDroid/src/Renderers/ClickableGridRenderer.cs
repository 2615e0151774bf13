/*
 * Renders ClickableGrid with the press dimming of ClickableBaseRenderer. It resets the view to
 * full opacity on every Clicked event.
 */
using Android.Content;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ClickableGrid), typeof(ClickableGridRenderer))]
namespace BelreMex.Droid.Renderers
{
    /// <summary>
    /// The GridView type argument only satisfies the base class constraint; ClickableBaseRenderer
    /// never uses its second type parameter.
    /// </summary>
    public class ClickableGridRenderer : ClickableBaseRenderer<ClickableGrid, Android.Widget.GridView>
    {
        public ClickableGridRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ClickableGrid> e)
        {
            base.OnElementChanged(e);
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
