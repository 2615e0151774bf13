/*
 * Popup page for a finished puzzle that shows a supplied time string and pops the modal navigation
 * stack when clicked.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
namespace BelreMex.Pages.Puzzle
{
    public partial class PuzzleFinishPage : PopupPage
    {
        public PuzzleFinishPage()
        {
            InitializeComponent();
        }

        public PuzzleFinishPage(string time)
        {
            InitializeComponent();
            // The caller's text is shown unchanged.
            TimeTitle.Text = time;
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            // When RunPossible is false the click does nothing.
            if(!App.Processing.RunPossible()) return;
            Navigation.PopModalAsync(App.Animation);
        }
    }
}
