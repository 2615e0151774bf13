/*
 * A Grid that turns a tap anywhere on it into its Clicked event.
 */
using System;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// タップで Clicked を通知する Grid
    /// </summary>
    public class ClickableGrid : Grid
    {
        public event EventHandler Clicked;

        public ClickableGrid()
        {
            var tap = new TapGestureRecognizer();
            // The grid is passed as sender with empty args; a tap with no subscribers is ignored.
            tap.Tapped += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }
    }
}
