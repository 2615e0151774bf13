/*
 * Root tab page that opens on the Home tab. On each tab switch, it tells the new tab's root page
 * that it is shown (Enter, then SendAppearing). It returns the tab just left to its root page and
 * tells that root page it is hidden (Exit, then SendDisappearing). SelectedItem holds the
 * previously shown tab between switches.
 */
using BelreMex.Pages.DisasterInfo;
using BelreMex.Pages.Guide;
using BelreMex.Pages.Home;
using BelreMex.Pages.Notice;
using BelreMex.Pages.Tool;
using System.Runtime.CompilerServices;
using Common = BelreMex.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelreMex.Localization;

namespace BelreMex.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : TabbedPage
    {

        public RootPage()
        {
            InitializeComponent();
            this.CurrentPage = Home;
        }

        protected override void OnCurrentPageChanged()
        {
            // 新しく選択されたタブのルートページに表示開始を通知
            if ((this.CurrentPage as NavigationPage)?.RootPage is BaseContentPage currentTab)
            {
                currentTab.Enter();
                currentTab.SendAppearing();
            }
			// SelectedItem still holds the tab being left here, because it is only updated at the
			// end of this method.
			if (this.SelectedItem != null)
			{
                if( this.SelectedItem is NavigationPage navi)
				{
                    navi.PopToRootAsync();
                    if (navi.RootPage is BaseContentPage tab)
					{
                        tab.Exit();
                        tab.SendDisappearing();
                    }
				}
			}
            // Remembers the current tab so the next switch can find the tab it leaves.
            this.SelectedItem = this.CurrentPage;
        }

        protected override bool OnBackButtonPressed()
        {
            // A stack count of 1 means the tab is at its root page, so back switches to Home
            // rather than leaving.
            if (this.CurrentPage.Navigation.NavigationStack.Count == 1 && this.SelectedItem != this.Home)
            {
                this.SelectedItem = this.Home;
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
