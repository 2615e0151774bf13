/*
 * Defines a list cell whose name label gets a smaller font and two lines for English, and one
 * larger line otherwise. Clicks are re-raised as IconClicked.
 */
using System;
using BelreMex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Welcomes
{
    public partial class AreaCell
    {
        public event EventHandler<EventArgs> IconClicked = (b, c) => { };

        public AreaCell ()
        {
            InitializeComponent();
            if (App.User.Lang == "en")
            {
                Name.FontSize = 12;
                Name.MaxLines = 2;
            }
            else
            {
                Name.FontSize = 16;
                Name.MaxLines = 1;
            }
        }

        void ClickableView_Clicked (object sender, System.EventArgs e)
        {
            // The sender passed on is the cell's bound item, not the cell itself.
            IconClicked?.Invoke(BindingContext, e);
        }
    }
}
