/*
 * A list cell whose layout comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.SocialNetwork
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SocialNetworkCell : ViewCell
    {
		public SocialNetworkCell()
        {
            InitializeComponent();
        }
    }
}
