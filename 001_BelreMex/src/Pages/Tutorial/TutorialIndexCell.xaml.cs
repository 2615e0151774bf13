/*
 * Defines a Xamarin.Forms view cell whose layout comes entirely from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Tutorial
{
    public partial class TutorialIndexCell : ViewCell
    {
        public TutorialIndexCell()
        {
            InitializeComponent();
        }
    }
}
