/*
 * Builds a scrollable safety panel whose buttons open links, open the safety settings page, open a
 * person-finder confirmation popup, or share a safety message by mail, LINE or Twitter. Every
 * handler first checks App.Processing.RunPossible and returns at once if it is false. The finder
 * and sharing handlers then call GetCurrentLocation, which yields null when location is turned off
 * in SafetySetting or the device cannot supply it. The sharing handlers pass the result to
 * BuildBodyMessage, which joins the stored message with either the coordinates or a fixed notice.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using BelreMex.Common;
using BelreMex.Localization;
using BelreMex.Pages.Settings;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace BelreMex.Pages.Safety
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SafetyViewPersonWriteView : ScrollView
	{
		public SafetyViewPersonWriteView()
		{
			InitializeComponent();
		}

		void Handle_Clicked_Link(object sender, EventArgs e)
		{
			// 実行可能かチェック
			if (!App.Processing.RunPossible()) return;

			var view = sender as View;
			// The link's target URL is read from the tapped view's ClassId.
			Device.OpenUri(new Uri(view.ClassId));
		}

		void Handle_Clicked_Setting(object sender, EventArgs e)
		{
			// 実行可能かチェック
			if (!App.Processing.RunPossible()) return;

			var page = new SettingSafetyPage();
			// Reloading on Updated means later messages and finder input use the values just
			// saved.
			page.Updated += (s, a) => { SafetySetting.Reload(); };
			Navigation.PushAsync(page, App.Animation);
		}

		async void Handle_Clicked_PersonFinder(object sender, EventArgs e)
		{
			// 実行可能かチェック
			if (!App.Processing.RunPossible()) return;

			// 名前が空だったらエラー
			if (string.IsNullOrEmpty(SafetySetting.InputName))
			{
				// An empty name stops here, before any location lookup or popup.
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Translate.Get("AppName"), Translate.Get("PersonInputErrorEmptyName"), "OK");
				return;
			}

			// 現在の緯度経度取得
			Position location = await GetCurrentLocation();
			// The popup is pushed on the main thread, and location may be null here.
			Device.BeginInvokeOnMainThread(() =>
			{
				Navigation.PushPopupAsync(new FinderConfirmPage(SafetySetting.InputName, SafetySetting.InputSex, SafetySetting.InputTel, SafetySetting.InputMemo, location), App.Animation);
			});
			return;
		}

		async void Handle_Clicked_Mail(object sender, EventArgs e)
		{
			// 実行可能かチェック
			if (!App.Processing.RunPossible()) return;

			// 現在の緯度経度取得
			Position location = await GetCurrentLocation();

			// メール送信
			List<string> mailto = new List<string>();
			// The recipient list is empty, and the body begins with the localized mail title. A
			// false result means mail cannot be used, so an alert is shown.
			bool result = DependencyService.Get<IExternalLink>().SendMail(mailto.ToArray(), Translate.Get("SafetyTitle"), BuildBodyMessage(Translate.Get("SafetySendMail"), location));
			if (!result)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Translate.Get("AppName"), Translate.Get("MailCannotUse"), "OK");
				});
			}
		}

		async void Handle_Clicked_Line(object sender, EventArgs e)
		{
			// 実行可能かチェック
			if (!App.Processing.RunPossible()) return;

			// 現在の緯度経度取得
			Position location = await GetCurrentLocation();

			// The message text follows the scheme prefix, URL-encoded because it goes into a URI.
			var message = BuildBodyMessage("", location);
			DependencyService.Get<IExternalLink>().SendUrl("line://msg/text/" + Uri.EscapeDataString(message));
		}

		async void Handle_Clicked_Twitter(object sender, EventArgs e)
		{
			// 実行可能かチェック
			if (!App.Processing.RunPossible()) return;

			// 現在の緯度経度取得
			Position location = await GetCurrentLocation();

			var message = BuildBodyMessage("", location);
			// WebUtility.UrlEncode escapes the text for the query string of the tweet intent.
			var url = "https://twitter.com/intent/tweet?text=" + WebUtility.UrlEncode(message);
			DependencyService.Get<IExternalLink>().SendUrl(url);
		}

		async Task<Position> GetCurrentLocation()
		{
			if (SafetySetting.IsLocation && CrossGeolocator.Current.IsGeolocationEnabled &&
				CrossGeolocator.Current.IsGeolocationAvailable)
			{
				// Waits up to 3000 ms for a position fix.
				return await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(3000));
			}
			// Null tells BuildBodyMessage to use the notice without coordinates.
			return null;
		}

		string BuildBodyMessage(string title, Position location)
		{
			var message = new StringBuilder();
			message.Append(title);
			// The title and the stored message share one line, so an empty title leaves only the
			// message.
			message.AppendLine(SafetySetting.Message());
			if (location != null)
			{
				// Latitude and longitude are passed as format arguments 0 and 1 to the localized
				// template.
				message.AppendFormat(Translate.Get("FormatSafetyNotification"), location.Latitude, location.Longitude);
			}
			else
			{
				message.AppendFormat(Translate.Get("SafetyNotification"));
			}
			message.AppendLine(""); // 最後は改行
			return message.ToString();
		}
	}
}
