/*
 * Shows the details of an evacuation site bound as EvacuationSiteItems and offers two actions:
 * closing the top popup and opening route navigation to the site. Both handlers first ask
 * App.Processing.RunPossible and do nothing when it returns false. The route action copies the
 * bound site into RouteNavigationItems and pushes it modally inside a themed NavigationPage. When
 * that modal first appears, Page_Appearing pops this page's own navigation stack.
 */
using System;
using System.Threading.Tasks;
using BelreMex.Common;
using BelreMex.Pages.Components;
using BelreMex.Items;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BelreMex.Pages.Maps.Layers
{
    /// <summary>
    /// 避難場所詳細画面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EvacuationSitePage : BaseContentPage
    {
        /// <summary>
        /// 避難場所詳細画面
        /// </summary>
        public EvacuationSitePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing is loaded here; the override reports success at once.
        /// </summary>
        protected override async Task<bool> LoadingAsync()
        {
            return true;
        }

        /// <summary>
        /// クリック
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント</param>
        private void Handle_Clicked(object sender, EventArgs e)
        {
            if (App.Processing.RunPossible() == false)
            {
                return;
            }
            // Pops only when Rg.Plugins.Popup holds at least one popup, so a click with an empty
            // popup stack does nothing.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                // The pop runs on the UI thread and is not awaited, so the click handler returns
                // at once.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.Navigation.PopPopupAsync(false);
                });
            }
        }

        private void Handle_Route_Clicked(object sender, EventArgs e)
        {
            if (App.Processing.RunPossible() == false)
            {
                return;
            }
            var bindingItem = this.BindingContext as EvacuationSiteItems;
            // The site's Ward becomes the route Address and its Code becomes the route Id.
            var routeNavigationPage = new RouteNavigationPage(new RouteNavigationItems()
            {
                Id = bindingItem.Code,
                Name = bindingItem.Name,
                Address = bindingItem.Ward,
                Latitude = bindingItem.Latitude,
                Longitude = bindingItem.Longitude
            });
            var navigationPage = new NavigationPage(routeNavigationPage)
            {
                BarBackgroundColor = Constants.ThemeColor,
                BarTextColor = Constants.ThemeTitleColor,
            };
            // Subscribed before the push, so the modal's first appearance triggers the pop.
            navigationPage.Appearing += Page_Appearing;
            this.Navigation.PushModalAsync(navigationPage, App.Animation);
        }

        /// <summary>
        /// When the route modal first appears, this page's navigation stack is popped without
        /// animation; the handler is then detached, so later appearances pop nothing.
        /// </summary>
        private void Page_Appearing(object sender, EventArgs e)
        {
            ((Page)sender).Appearing -= Page_Appearing;
            this.Navigation.PopAsync(false);
        }
    }
}
