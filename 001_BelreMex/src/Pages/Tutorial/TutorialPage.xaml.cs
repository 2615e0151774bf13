/*
 * Shows the file given at construction in a web view when loading runs, then on the close button
 * stores the checkbox state under the supplied name and pops this modal page.
 */
using BelreMex.Pages.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialPage : BaseContentPage
    {
        string updatePropertyName = null;
        string FileName = null;

        #region コンストラクタ

        public TutorialPage()
        {
            this.InitializeComponent();

            AutoReload = false;
        }

        public TutorialPage(string name,string fileName,bool isChecker = true)
        {
            this.InitializeComponent();

            AutoReload = false;

            this.FileName = fileName;

            this.Chcker.IsVisible = isChecker;
            updatePropertyName = name;

        }

        #endregion

        protected override async System.Threading.Tasks.Task<bool> LoadingAsync()
        {
            var uri = new System.Uri(FileName);
            // iOS receives the absolute URI as a string on Web.Uri, while other platforms get the
            // Uri object through Web.Source.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Device.BeginInvokeOnMainThread(() => Web.Uri = uri.AbsoluteUri);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => Web.Source = uri);
            }
            return true;
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            // Clicks are ignored while App.Processing reports that running is not possible.
            if (!App.Processing.RunPossible())
                return;

            // The parameterless constructor leaves this null, so nothing is saved.
            if (!string.IsNullOrEmpty(updatePropertyName))
            {
                App.MessageChecker.SetBool(updatePropertyName, NextViewChecked.IsChecked);
            }

            Navigation.PopModalAsync(App.Animation);
        }

        void ClickableLabel_Clicked(object sender, System.EventArgs e)
        {
            // Tapping the label toggles the checkbox, as tapping the box would.
            NextViewChecked.IsChecked = !NextViewChecked.IsChecked;
        }
    }
}
