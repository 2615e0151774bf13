/*
 * A bottom sheet whose close button raises Finish, but only when App.Processing.RunPossible()
 * returns true.
 */
using System;

using Xamarin.Forms;

using BelreMex.Maps;

namespace BelreMex.Pages.Maps
{
	public partial class HazardSheetView : Views.BottomSheetView
	{
        public event EventHandler<EventArgs> Finish = delegate { };

		public HazardSheetView ()
		{
			InitializeComponent ();
		}

        void Handle_Close_Clicked(object sender, EventArgs e)
		{
			// When it returns false the click is dropped and no Finish subscriber runs.
			if (!App.Processing.RunPossible()) return;
			Finish?.Invoke(sender, e);
		}
	}
}
