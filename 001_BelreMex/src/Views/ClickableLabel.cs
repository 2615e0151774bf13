/*
 * A Label that reports taps through its Clicked event using an attached tap recognizer.
 */
using System;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// タップで Clicked を通知する Label
    /// </summary>
    public class ClickableLabel : Label
    {
        public event EventHandler Clicked;

        public ClickableLabel()
        {
            var tap = new TapGestureRecognizer();
            // Raised with the label as sender and EventArgs.Empty; no subscriber means no effect.
            tap.Tapped += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }
    }
}
