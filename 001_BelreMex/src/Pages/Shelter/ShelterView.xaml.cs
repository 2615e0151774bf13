/*
 * A shelter item list that shows its footer only when there is no item list or the list is empty,
 * and clears the selection after each tap so no row stays highlighted.
 */
using Xamarin.Forms;

using BelreMex.Items;
using System.Collections.Generic;
using BelreMex.Tools;
using BelreMex.Views;

namespace BelreMex.Pages.Shelter
{
    public partial class ShelterView : CustomListView
    {
        public ShelterPage ParentPage
        {
            get;
            set;
        }

        public ShelterView()
        {
            InitializeComponent();
        }

        public ListFooterView ListFooter
        {
            get { return ListFooterView; }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any binding context that is not a List<ShelterSoltetiaNetItems>, including null, is
            // treated as no data and shows the footer.
            var list = BindingContext as List<ShelterSoltetiaNetItems>;
            if(list == null)
            {
                ListFooter.IsVisible = true;
            }
            else
            {
                // A populated list hides the footer; an empty list shows it again, so rebinding an
                // emptied list brings the footer back.
                ListFooter.IsVisible = list.Count == 0;
            }
        }

        private void List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem here removes the tapped row's highlight.
            SelectedItem = null;
        }
    }
}
