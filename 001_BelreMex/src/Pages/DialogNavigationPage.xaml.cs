/*
 * Wraps a root page in a navigation bar styled with the theme colours for modal display, and can
 * add a toolbar button that closes it.
 */
using Xamarin.Forms;
using BelreMex.Common;

namespace BelreMex.Pages
{
    public partial class DialogNavigationPage : NavigationPage
    {
        public DialogNavigationPage(Page root,bool isCloseButton=true) : base(root)
        {
            InitializeComponent();
            BarBackgroundColor = Constants.ThemeColor;
            BarTextColor = Constants.ThemeTitleColor;
            if (isCloseButton)
            {
            // The close item pops the top modal page without awaiting the pop, so this page is
            // expected to have been pushed modally.
            this.ToolbarItems.Add
            (new ToolbarItem
              {
                  Order = ToolbarItemOrder.Primary,
                  ClassId = "0",
                  IconImageSource = "ic_navigationbar_close_wh",
                  Priority = 0,
                  Command = new Command(() => { Navigation.PopModalAsync(App.Animation); }),
              });
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }
    }
}
