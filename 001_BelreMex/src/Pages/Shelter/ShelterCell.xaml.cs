/*
 * List cell whose route button opens map directions to the bound shelter's address through the
 * platform's URI launcher.
 */
using BelreMex.Items;
using BelreMex.Localization;
using System;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelreMex.Pages.Shelter
{
	public partial class ShelterCell : ViewCell
	{
		public ShelterCell()
		{
			InitializeComponent();
		}

		private void Route_Clicked(object sender, EventArgs e)
		{
			// Taps are ignored unless the row is bound to ShelterSoltetiaNetItems.
			if (BindingContext is ShelterSoltetiaNetItems shelter)
			{
				// Encoding the address keeps spaces, commas or ampersands from breaking the
				// destination query parameter.
				var uri = "https://www.google.com/maps/dir/?api=1&destination="
					+ HttpUtility.UrlEncode(shelter.Address);
				Launcher.OpenAsync(uri);
			}
		}
	}
}
