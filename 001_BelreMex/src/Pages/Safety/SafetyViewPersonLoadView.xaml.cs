/*
 * Searches for people by the typed words and shows the matches. The search fetches XML from the
 * person-finder read URL, parses it, sorts the people in descending Note.EntryDate order and
 * pushes them to a list page. It alerts instead when the input is empty or nothing is found. A
 * loading popup covers the search, and a tapped link opens the URI held in the view's ClassId.
 */
using BelreMex.Common;
using BelreMex.PersonFinder;
using Rg.Plugins.Popup.Extensions;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Safety
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SafetyViewPersonLoadView : ScrollView
    {
        /// <summary>
        /// Host page used for alerts, which this view cannot show itself.
        /// </summary>
        BaseContentPage Page;
        public SafetyViewPersonLoadView(BaseContentPage page)
        {
            InitializeComponent();
            Page = page;
        }

        private void Handle_Clicked_Link(object sender, System.EventArgs e)
        {
            // Shared gate; a tap is ignored when another run is not possible.
            if (!App.Processing.RunPossible()) return;
            var view = sender as View;
            Device.OpenUri(new System.Uri(view.ClassId));
        }

        private async void Handle_Clicked(object sender, System.EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            if (string.IsNullOrEmpty(Words.Text))
            {
                await Page.DisplayAlert(Localization.Translate.Get("AppName"), Localization.Translate.Get("InputErrorEmpty"), "OK");
                return;
            }
            await Navigation.PushPopupAsync(new LoadingPage(Localization.Translate.Get("Searching")), false);

            ObservableCollection<Person> list = new ObservableCollection<Person>();
            // Input is trimmed and URL-encoded before it is placed into the READ_URL format.
            string xml = await App.WebRequest.GetAsync(string.Format(PersonFinder.PersonFinder.READ_URL, WebUtility.UrlEncode(Words.Text.Trim())), null, 60);
            // A failed check leaves the list empty, so the not-found alert shows.
            if (App.WebRequest.CheckResponse(xml))
            {
                PersonFinder.PersonFinder pf = new PersonFinder.PersonFinder();
                PersonFinder.PfifSearch result = pf.Search(xml);
                if (result != null && result.Persons.Count > 0)
                {
                    foreach (Person person in result.Persons.OrderByDescending(t => t.Note.EntryDate))
                    {
                        list.Add(person);
                    }
                }
            }

            if (list == null || list.Count < 1)
            {
                await Page.DisplayAlert(Localization.Translate.Get("AppName"), Localization.Translate.Get("DataNotFound"), "OK");
            }
            else
            {
                await Navigation.PushAsync(new FinderSearchListPage(list), App.Animation);
            }
            // Pops only when a popup is still on the stack, after the alert or the page push.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await Navigation.PopPopupAsync(false);
            }
        }
    }
}
