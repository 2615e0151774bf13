/*
 * An AbsoluteLayout that raises Clicked when tapped, through a TapGestureRecognizer it adds to
 * itself.
 */
using System;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// タップで Clicked を通知する AbsoluteLayout
    /// </summary>
    public class ClickableAbsoluteLayout : AbsoluteLayout
    {
        public event EventHandler Clicked;

        public ClickableAbsoluteLayout()
        {
            var tap = new TapGestureRecognizer();
            // The layout itself is the sender and the args are always empty; with no handler
            // attached, a tap does nothing.
            tap.Tapped += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }
    }
}
