/*
 * Shows a social-network view whose data comes from a JSON file picked by the user's language,
 * showing a loading placeholder first and an error view if loading fails.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using BelreMex.Models.Data.Response;

namespace BelreMex.Pages.SocialNetwork
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SocialNetworkPage : BaseContentPage
    {
        SocialNetworkView SocialNetworkView;
        public SocialNetworkPage()
        {
            InitializeComponent();

            // Placeholder content until LoadingAsync replaces it.
            Content = Loading;

            var url = App.WebRequest.GetUrl("data/json/sns/" + App.User.Lang + ".json", null);
            SocialNetworkView = new SocialNetworkView(this, url);
        }

        protected override async Task<bool> LoadingAsync(){
            bool isSuccess = await SocialNetworkView.LoadingAsync();
            // Content is swapped on the main thread because the awaited load may resume on another
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Content = isSuccess ? SocialNetworkView : LoadingError;
            });

            return isSuccess;
        }
    }
}
