/*
 * A ContentView that exposes taps on it as the Clicked event.
 */
using System;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// タップで Clicked を通知する ContentView
    /// </summary>
    public class ClickableView : ContentView
    {
        public event EventHandler Clicked;

        public ClickableView()
        {
            var tap = new TapGestureRecognizer();
            // Raised with this view as sender and empty args, only when something has subscribed.
            tap.Tapped += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }
    }
}
