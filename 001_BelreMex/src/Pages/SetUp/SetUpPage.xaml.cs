/*
 * Setup screen that runs the resource download in the background, reports the result through
 * LoadEnd, and lets OnDestroy cancel the download.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelreMex.Items;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelreMex.Pages.SetUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetUpPage : ContentPage
    {

        /// <summary>
        /// Starts with an empty handler so raising it is harmless without subscribers. Handlers
        /// receive the download result as the sender argument.
        /// </summary>
        public event EventHandler<EventArgs> LoadEnd = (b, c) => { };

        /// <summary>
        /// Set by OnRefresh and handed to the download, so OnDestroy can cancel it.
        /// </summary>
        CancellationTokenSource Cts;

        public SetUpPage()
        {
            InitializeComponent();
        }

        public void OnRefresh(int sex, UserSettingItems param, UserProfiles profiles, AppItems appItems = null)
        {
            base.OnAppearing();
            Cts = new CancellationTokenSource();
            // Runs on the thread pool, so LoadEnd handlers may run off the UI thread.
            Task.Run(async () =>
            {
                var result = await DownloadView.RefreshResources(Cts, sex, param, profiles, appItems);
                LoadEnd?.Invoke(result, null);
            });

        }



        public void OnDestroy()
        {
            base.OnDisappearing();

            if (Cts != null)
            {
                Cts.Cancel();
            }
        }




        /// <summary>
        /// Returning true ignores the back button on this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

    }
}
