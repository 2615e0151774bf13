/*
 * Renders ClickableFrame with the press dimming of ClickableBaseRenderer. It restores full opacity
 * whenever the element raises Clicked.
 */
using Android.Content;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ClickableFrame), typeof(ClickableFrameRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class ClickableFrameRenderer : ClickableBaseRenderer<ClickableFrame, Android.Views.View>
    {
        public ClickableFrameRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ClickableFrame> e)
        {
            base.OnElementChanged(e);
            var view = e.NewElement;
            if (view != null)
            {
                view.Clicked += (s, args) =>
                {
                    try
                    {
                        // Any exception while resetting Alpha is caught and dropped inside the
                        // handler.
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
