/*
 * Shows one disaster information item: tapping a link opens its URL outside the app, and the
 * speaker button reads the bound item's name, update time and body aloud in that order. No loading
 * work is needed, so loading reports success at once.
 */
using BelreMex.Items;
using BelreMex.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.DisasterInfo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DisasterInfoDetailPage : BaseContentPage
	{
		public DisasterInfoDetailPage() : base()
		{
			InitializeComponent();

			// Each tapped link passes its URL string, which must parse as an absolute URI.
			Linker.Command = new Command<string>((string url) =>
			{
				Launcher.OpenAsync(new Uri(url));
			});
		}

		protected async override Task<bool> LoadingAsync()
		{
			// 特に読み込むもの無し
			// Process no loading
			return true;
		}

		private async void Speaker_Clicked(object sender, EventArgs e)
		{
			var info = BindingContext as DisasterInfoItems;
			// If the binding context is not a DisasterInfoItems, nothing is spoken.
			if (info != null)
			{
				// The list order sets the reading order.
				List<string> messages = new List<string>();
				messages.Add(info.Name);
				messages.Add(info.Updated);
				messages.Add(info.Body);
				await Speakers.OnSpeaker(Speaker, messages);
			}
		}
	}
}
