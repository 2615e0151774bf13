/*
 * Serves as the shared base for the clickable layout renderers. It takes every touch away from
 * child views, shows a pressed state by halving the view's opacity, and then passes each event on
 * to the base renderer.
 */
using Android.Content;
using Android.Views;
using BelreMex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BelreMex.Droid.Renderers
{
    public abstract class ClickableBaseRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : Xamarin.Forms.View
        where TNativeView : Android.Views.View
    {
        public ClickableBaseRenderer(Context context) : base(context) { }

        public override void SetOnTouchListener(Android.Views.View.IOnTouchListener l)
        {
            base.SetOnTouchListener(l);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
        }

        /// <summary>
        /// Returning true sends every touch to this view's OnTouchEvent, so child views never
        /// receive touches and the whole view acts as one button.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return true;
        }

        /// <summary>
        /// Down or Move sets Alpha to 0.5; Up, Cancel and any other action restore it to 1.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                    Alpha = 0.5f;
                    break;
                case MotionEventActions.Up:
                    Alpha = 1f;
                    break;
                default:
                    Alpha = 1f;
                    break;
            }

            return base.OnTouchEvent(e);
        }
    }
}
