/*
 * Lets the user pick a display language from an action sheet and then starts first-time setup.
 * Choosing a language saves it through the user's push settings, re-translates this view's texts
 * and tells the owning page to update. The start button builds default settings and a profile,
 * shows a modal setup page, and on its load-end either switches to the main page or shows an error
 * and closes the modal.
 */
namespace BelreMex.Pages.Welcomes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;

	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	using BelreMex.Localization;
	using BelreMex.Pages.SetUp;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WelcomeView1 : ContentView
	{
		#region [Define]
		/// <summary>
		/// Maps language codes to native display names, and OnSelect matches a chosen name back to
		/// its code.
		/// </summary>
		private Dictionary<string,string> Languages;

		/// <summary>
		/// Set only by the second constructor; notified after a language change.
		/// </summary>
		private WelcomePage Owner;
		#endregion

		#region [Constructor]
		public WelcomeView1 ()
		{
			InitializeComponent ();
			Languages = new Dictionary<string, string>() { { "ja","日本語"},{ "en", "English" },{ "zh", "中文" } ,{ "ko","한국어"} };
		}
		public WelcomeView1 (WelcomePage owner)
		{
			InitializeComponent ();
			Owner = owner;
			Languages = new Dictionary<string, string>() { { "ja","日本語"},{ "en", "English" },{ "zh", "中文" } ,{ "ko","한국어"} };
		}
		#endregion

		#region [Event]
		async void Handle_Language_Clicked (object sender, EventArgs e)
		{
			// res is a language code such as "en", or empty when nothing new was chosen.
			var res = await OnSelect(Languages, sender as Components.CornerRoundButton, Translate.Get("PleaseSelectLanguage"));
			if(!string.IsNullOrEmpty(res))
			{
				// Only the language changes; the existing mail and notice flags are passed back
				// unchanged.
				await App.User.ChangePushSetting(res, App.User.IsRecivedBousaiMail, App.User.IsRecivedNotice, false);
				Device.BeginInvokeOnMainThread(() =>
				{
					WelcomeHome.Text = Translate.Get("Welcome");
					WelcomeHomeInfo.Text = Translate.Get("AppInfo");
					NextButton.Text = Translate.Get("Start");
					Owner.ChangeLanguage();
				});
				NextButton.IsVisible = true;
			}
		}

		async Task<string> OnSelect(Dictionary<string,string> dicSelector,Components.CornerRoundButton button, String selectMessage )
		{
			// The name already on the button is left out, so with "English" shown the sheet offers
			// three languages.
			var choices = dicSelector.Where(t=>t.Value != button.Text).Select(t=>t.Value).ToArray();
			String selected = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(selectMessage, Translate.Get("Close"), null, choices);
			if (String.IsNullOrEmpty(selected) || selected.Equals(Translate.Get("Close")))
			{
				return "";
			}
			else if (selected.Equals(Translate.Get("Release")))
			{
				button.Text = "";
				return "";
			}
			else
			{
				button.Text = selected;
				// Reverse lookup from display name to code, e.g. "中文" gives "zh".
				return dicSelector.Where(t => t.Value == selected).Select(t => t.Key).FirstOrDefault();
			}
		}

		//最初に見るページ
		void Handle_Clicked (object sender, EventArgs e)
		{
			if (!App.Processing.RunPossible()) return;

			//任意の項目を読み込ませる
			int.TryParse((sender as View).ClassId, out int classId);
			// Starts with empty ids and token, zero sex and birth year, and the current user's
			// language.
			var userSettings = new Items.UserSettingItems()
			{
				UserId = "",
				PersonId = "",
				Lang = App.User.Lang,
				Push = true,
				CityCode = Common.Constants.CityCode,
				Sex = 0,
				BirthYear = 0,
				AppVersion = App.MyDevice.AppVersion,
				OS = App.MyDevice.OS,
				DeviceToken = "",
				UserAgent = App.MyDevice.UserAgent,
				PushSettings = new Items.PushSettings { }
			};
			var profile = new Items.UserProfiles
			{
				CityCode = Common.Constants.CityCode,
				Sex = 0,
				BirthYear = 0,
				IsLocation = 0
			};

			var loadingPage = new SetUpPage();
			// Attached before OnRefresh starts loading so its completion reaches
			// SetUpPage_LoadEnd.
			loadingPage.LoadEnd += SetUpPage_LoadEnd;
			this.Navigation.PushModalAsync(loadingPage, false);
			loadingPage.OnRefresh(0, userSettings, profile, null);
		}
		private void SetUpPage_LoadEnd(object sender, EventArgs e)
		{
			// The sender carries the success flag as a boxed bool, not the page.
			var result = (bool)sender;
			Device.BeginInvokeOnMainThread(() =>
			{
				if (result)
				{
					//メイン画面を読みこんでループ
					App.SetMainPage(false);
				}
				else
				{
					//エラー発生
					App.Current.MainPage.DisplayAlert(Translate.Get("AppName"), Translate.Get("LoadingSignError"), "OK");
					// On failure the setup modal is closed so the user is back on this view.
					this.Navigation.PopModalAsync(App.Animation);
				}
			});
		}

		#endregion
	}
}
