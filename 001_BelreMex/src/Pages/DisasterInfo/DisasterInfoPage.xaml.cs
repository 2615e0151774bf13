/*
 * Loads the disaster info list on a background task whenever the page is entered, showing a
 * loading view first and then the list or an error view.
 */
namespace BelreMex.Pages.DisasterInfo {

	using BelreMex.Localization;

	using Xamarin.Forms;

	/// <summary>
	/// 防災情報ページ.
	/// </summary>
	public partial class DisasterInfoPage : BaseContentPage {

		/// <summary>
		/// 一覧.
		/// </summary>
		private DisasterInfoView ListView { get; set; }

		/// <summary>
		/// 初期化する.
		/// </summary>
		public DisasterInfoPage() {
			this.InitializeComponent();
			this.AutoReload = false;
		}

		
		/// <inheritdoc/>
		public override void Enter() {
			// Not awaited, so Enter returns before loading ends.
			System.Threading.Tasks.Task.Run(async () => await LoadingListAsync());
		}

		/// <inheritdoc/>
		public override void Exit() {
		}


		/// <inheritdoc/>
		protected override async System.Threading.Tasks.Task<bool> LoadingAsync() {
			return true;
		}


		/// <summary>
		/// リストを読み込む.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> LoadingListAsync() {
			if (this.ListView == null) {
				// Created once and reused on later entries.
				this.ListView = new DisasterInfoView(this);
			}

			// This runs off the UI thread, so content changes are marshalled to the main thread.
			Device.BeginInvokeOnMainThread(() => this.Content = Loading);

			var isSuccess = await ListView.LoadingAsync();

			Device.BeginInvokeOnMainThread(() => {
				this.Content = isSuccess ? this.ListView : this.LoadingError;
			});

			return isSuccess;
		}

	}

}
