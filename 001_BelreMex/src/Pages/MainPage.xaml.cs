/*
 * Builds the app's menu-and-content shell and registers the platform notification setting before
 * creating the content and menu pages.
 */
using BelreMex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : MasterDetailPage
    {
		public MainPage()
		{
			InitializeComponent();

            // The swipe gesture that opens the menu is on only when running on Android.
            IsGestureEnabled = Device.RuntimePlatform.Equals(Device.Android);

            DependencyService.Get<INotificationSetting>().Register();
            Detail = new RootPage();
            Master = new MenuPage();
            IsGestureEnabled = Device.RuntimePlatform.Equals(Device.Android);
        }
    }
}
