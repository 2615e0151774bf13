/*
 * Cell that re-raises toggle events from its compiled markup as its own Toggled event.
 */
using BelreMex.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapLegendCell : NonActionCell
    {
        /// <summary>
        /// The empty starting handler means raising Toggled with no subscribers does nothing.
        /// </summary>
        public event EventHandler<ToggledEventArgs> Toggled = (s, a) => { };

        public MapLegendCell()
        {
            InitializeComponent();
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Passes the original sender on, not this cell.
            Toggled?.Invoke(sender, e);
        }
    }
}
