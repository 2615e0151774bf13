/*
 * Hosts a puzzle whose pieces and board are handled by a PuzzleService built over this page's
 * layout views. Parts, Url and PuzzleName must be set before Init, which generates the puzzle and
 * polls the service every 500 ms until it reports completion. Finish then reveals the full image,
 * awards points for the piece count, saves the item, raises RefreshHandler and opens the finish
 * page. The isFinish flag is shared state that keeps completion from being handled twice.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using BelreMex.Common;
using BelreMex.Localization;
using BelreMex.LocalStorage;
using BelreMex.Pages.Components;
using BelreMex.Views;
using BelreMex.FormsPuzzle;
using BelreMex.Items;

namespace BelreMex.Pages.Puzzle
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PuzzlePage : BaseContentPage
	{
		/// <summary>
		/// Starts as a no-op so it can be raised with nothing attached; the second constructor may
		/// replace it with null, which the later ?.Invoke tolerates.
		/// </summary>
		public event EventHandler RefreshHandler = (b, c) => { };
		private PuzzleService puzzleService;

		public int Parts { get; set; }
		public string Url { get; set; }
		public string PuzzleName { get; set; }
		private PuzzleItems PuzzleItems { get; set; }

		/// <summary>
		/// Matched against Parts in Finish; for example, Parts 4 matches Div16, which awards 4
		/// points and sets Clear16.
		/// </summary>
		public enum PartsType
		{
			Div04 = 2,
			Div16 = 4,
			Div64 = 8,
		}

		private bool isFinish { get; set; } = false;

		/// <summary>
		/// Leaves PuzzleItems null and the view sizes at their XAML defaults.
		/// </summary>
		public PuzzlePage()
		{
			InitializeComponent();
		}

		public PuzzlePage(PuzzleItems puzzleItems, EventHandler refreshHandler)
		{
			InitializeComponent();
			PuzzleItems = puzzleItems;
			RefreshHandler = refreshHandler;

			// Sizing is skipped in the designer, where no running MainPage supplies a size.
			if (!DesignMode.IsDesignModeEnabled)
			{
				MainContent.WidthRequest = Application.Current.MainPage.Width;
				PuzzleParts.WidthRequest = Application.Current.MainPage.Width;
				PuzzleSandbox.WidthRequest = Application.Current.MainPage.Width;
				// The sandbox gets three quarters of the page height, so a height of 800 gives
				// 600.
				PuzzleSandbox.HeightRequest = Application.Current.MainPage.Height - Application.Current.MainPage.Height / 4;
				PuzzleBackground.WidthRequest = Application.Current.MainPage.Width;
				PuzzleBackgroundImage.WidthRequest = Application.Current.MainPage.Width;
			}
		}
		protected override async Task<bool> LoadingAsync()
		{
			return true;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}


		/// <summary>
		/// Parts is read here by the service and again in Finish, so it should not change after
		/// this call.
		/// </summary>
		public void Init()
		{
			puzzleService = new PuzzleService(PuzzleParts, PuzzleSandbox, PuzzleBackground, PuzzleBackgroundImage, MainContent, Parts);
			Title = PuzzleName;
			puzzleService.GeneratePuzzle(Url);
			
			// Returning false stops the timer; isFinish keeps Finish from running twice. A closed
			// page (its modal frame no longer shown) stops it too.
			Device.StartTimer (TimeSpan.FromMilliseconds (500.0), () => {
				if(Parent?.Parent == null) {
					return false;
				}
				if(puzzleService.IsCompleted) {
					if(!isFinish) {
						StatusImage.Source = "ic_puzzle_status1";
						Finish ();
					}
					return false;
				} else {
					TimerBox.IsVisible = true;
					timerLabel.Text = string.Format(Translate.Get("PuzzleProgress"), puzzleService.ElapsedTime());
					return true;
				}
			});
		}

	    private void Finish()
		{
			isFinish = true;

			timerLabel.Text = string.Format(Translate.Get("PuzzleComplete"), puzzleService.ElapsedTime());

			// Starting at zero opacity and raising the image above the pieces lets it fade in over
			// one second; the fade is not awaited.
			PuzzleBackgroundImage.Opacity = 0;
			PuzzleSandbox.RaiseChild(PuzzleBackgroundImage);
			PuzzleBackgroundImage.FadeTo(1, 1000);

			// Points and the save run off the UI thread. A Parts value other than 2, 4 or 8 awards
			// nothing but still saves. The list is refreshed after the save, so it shows the new star.
			Task.Run (() => {
				switch(Parts)
				{
					case (int)PartsType.Div04:
					App.Points.UpPuzzle (1);
					PuzzleItems.Clear04 = true;
					break;
					case (int)PartsType.Div16:
					App.Points.UpPuzzle (4);
					PuzzleItems.Clear16 = true;
					break;
					case (int)PartsType.Div64:
					App.Points.UpPuzzle (16);
					PuzzleItems.Clear64 = true;
					break;
				}

				using (DbPuzzle db = new DbPuzzle()) {
					db.SaveItem (PuzzleItems, false);
				}
				RefreshHandler?.Invoke(null, null);
			});


			// When this returns false, the finish page is not opened, but the save above still
			// runs.
			if(!App.Processing.RunPossible())
				return;

			Device.BeginInvokeOnMainThread(async () =>
				await Navigation.PushModalAsync(new PuzzleFinishPage(timerLabel.Text), App.Animation));

		}
	}
}
