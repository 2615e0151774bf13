/*
 * Re-raises a switch toggle from this cell's layout as the cell's own Toggled event.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuCell : ViewCell
    {
        public event EventHandler<ToggledEventArgs> Toggled = delegate { };
        public MenuCell()
        {
            InitializeComponent();
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Forwards the original sender unchanged, so handlers receive the toggled control
            // rather than this cell.
            Toggled?.Invoke(sender, e);
        }
    }
}
