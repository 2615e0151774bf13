/*
 * Page that shows a loading view, lets its LinkView fetch the link list, and then shows that view
 * on success or an error view on failure.
 */
using BelreMex.Common;
using BelreMex.Localization;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Link
{
	/// <summary>
	/// リンクページ
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LinkPage : BaseContentPage
	{
		/// <summary>
		/// ビュー
		/// </summary>
		private LinkView LinkView;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LinkPage()
		{
			InitializeComponent();

			Content = Loading;
			LinkView = new LinkView(this);
		}

		/// <summary>
		/// ビューロード
		/// </summary>
		protected override async Task<bool> LoadingAsync()
		{
			bool isSuccess = await LinkView.LoadingAsync();

			// Content is swapped on the main thread because the load may finish elsewhere.
			Device.BeginInvokeOnMainThread(() => { Content = isSuccess ? LinkView : LoadingError; });
			return isSuccess;
		}
	}
}
