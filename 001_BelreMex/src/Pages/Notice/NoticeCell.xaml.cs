/*
 * A list cell whose content is declared wholly in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Notice
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoticeCell : ViewCell
	{
		public NoticeCell()
		{
			InitializeComponent();
		}
	}
}
