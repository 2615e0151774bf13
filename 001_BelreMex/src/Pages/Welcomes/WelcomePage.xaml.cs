/*
 * Welcome page whose loading step reports success at once and whose title label can be reset to
 * the translated app name.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Welcomes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WelcomePage : BaseContentPage
	{
		public WelcomePage()
		{
			InitializeComponent();
		}

		protected override async Task<bool> LoadingAsync()
		{
			return true;
		}

		public void ChangeLanguage()
		{
			// The translation is read on each call, so the title changes only when this method
			// runs.
			TitleLabel.Text = Localization.Translate.Get("AppName");
		}
	}
}
