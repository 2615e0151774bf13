/*
 * A WebViewer subclass with an IsResize flag and a Loaded event that OnLoaded raises.
 */
using System;
using Xamarin.Forms;

namespace BelreMex.Views {
    public class ExtendedWebView : WebViewer {
        public bool IsResize { get; set; } = false;
        public event EventHandler<EventArgs> Loaded = delegate{};
        public ExtendedWebView () {

        }

        public void OnLoaded () {
            // Subscribers receive null as the event arguments.
            Loaded?.Invoke (this,null);
        }
    }
}
