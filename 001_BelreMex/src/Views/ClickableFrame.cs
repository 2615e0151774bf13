/*
 * A Frame whose own tap gesture is forwarded as the Clicked event.
 */
using System;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// タップで Clicked を通知する Frame
    /// </summary>
    public class ClickableFrame : Frame
    {
        public event EventHandler Clicked;

        public ClickableFrame()
        {
            var tap = new TapGestureRecognizer();
            // Clicked is raised with this frame as sender and empty args, and only when a handler
            // is attached.
            tap.Tapped += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }
    }
}
