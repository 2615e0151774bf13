/*
 * Gives ClickableLabel the same pressed look as ClickableBaseRenderer while keeping
 * LabelRenderer's text rendering. Unlike the layout renderers it has no Clicked handler, so only
 * the touch events themselves reset its opacity.
 */
using Android.Content;
using Android.Views;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ClickableLabel), typeof(ClickableLabelRenderer))]
namespace BelreMex.Droid.Renderers
{
    public class ClickableLabelRenderer : LabelRenderer
    {
        public ClickableLabelRenderer(Context context) : base(context) { }

        public override void SetOnTouchListener(Android.Views.View.IOnTouchListener l)
        {
            base.SetOnTouchListener(l);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Claiming the whole touch stream means every touch reaches OnTouchEvent below.
            return true;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Down and Move dim the label to half opacity; Up and every other action, such as
            // Cancel, restore it.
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
