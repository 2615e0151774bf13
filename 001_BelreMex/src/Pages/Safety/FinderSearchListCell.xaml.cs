/*
 * Xamarin.Forms list cell whose views are declared in XAML, compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Safety
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinderSearchListCell : Xamarin.Forms.ViewCell
    {
        public FinderSearchListCell()
        {
            // Builds the XAML-declared views when the cell is constructed.
            InitializeComponent();
        }
    }
}
