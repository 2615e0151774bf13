/*
 * Lists Person entries supplied by the caller and pushes a detail page for whichever one is
 * tapped; the page fetches nothing itself.
 */
using BelreMex.PersonFinder;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelreMex.Utility;

namespace BelreMex.Pages.Safety
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinderSearchListPage : BaseContentPage
    {
        private Page Owner { get; set; }
        private Person Person { get; set; }

        public FinderSearchListPage()
        {
            InitializeComponent();
            AutoReload = false;
        }

        public FinderSearchListPage(ObservableCollection<Person> list)
        {
            InitializeComponent();
            // Binding the caller's ObservableCollection directly means later adds or removes by
            // the caller appear in the list.
            this.FindList.ItemsSource = list;
        }

        protected override async Task<bool> LoadingAsync()
        {
            return true;
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection drops the row highlight and lets the same person be tapped
            // again.
            FindList.SelectedItem = null;

            if (e.Item is Person item)
            {
                Navigation.PushAsync(new Safety.FinderSearchInfoPage(item), App.Animation);
            }
        }
    }
}
