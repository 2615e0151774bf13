/*
 * List cell whose layout comes entirely from its XAML; the constructor only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Link
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkCell : ViewCell
    {
        public LinkCell()
        {
            InitializeComponent();
        }
    }
}
