/*
 * A StackLayout that raises Clicked on tap through a TapGestureRecognizer added at construction.
 */
using System;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// タップで Clicked を通知する StackLayout
    /// </summary>
    public class ClickableStackLayout : StackLayout
    {
        public event EventHandler Clicked;

        public ClickableStackLayout()
        {
            var tap = new TapGestureRecognizer();
            // The stack layout is the sender and the args are empty; a tap with no handler does
            // nothing.
            tap.Tapped += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }
    }
}
