/*
 * Starts on the Loading view and asks ForeignersView to load. On the main thread it then shows
 * either that view or the shared error view, and it returns the same success flag to the base
 * page.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Foreigners
{
	/// <summary>
	/// 外国人向けリンクページ
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForeignersPage : BaseContentPage
	{
		/// <summary>
		/// ビュー
		/// </summary>
		private ForeignersView ForeignersView;

		public ForeignersPage()
		{
			InitializeComponent();

			Content = Loading;
			ForeignersView = new ForeignersView(this);
		}

		/// <summary>
		/// ビューロード
		/// </summary>
		protected override async Task<bool> LoadingAsync()
		{
			bool isSuccess = await ForeignersView.LoadingAsync();

			Device.BeginInvokeOnMainThread(() => { Content = isSuccess ? ForeignersView : LoadingError; });
			return isSuccess;
		}
	}
}
