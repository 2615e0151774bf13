/*
 * A reusable view wrapping one XAML label, TitleLabel, whose text and font settings are exposed as
 * plain properties that read and write that label directly.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SectionLabel : ContentView, INotifyPropertyChanged
	{
		public SectionLabel()
		{
			// Must run first, since every property below dereferences TitleLabel.
			InitializeComponent();
		}

		public string Text
        {
			get => TitleLabel.Text;
			set => TitleLabel.Text = value;
        }

		public double FontSize
        {
			get => TitleLabel.FontSize;
			set => TitleLabel.FontSize = value;
        }

		public FontAttributes FontAttributes
        {
			get => TitleLabel.FontAttributes;
			set => TitleLabel.FontAttributes = value;
        }

		/// <summary>
		/// Maps only to the label's horizontal alignment.
		/// </summary>
		public TextAlignment TextAlignment
		{
			get => TitleLabel.HorizontalTextAlignment;
			set => TitleLabel.HorizontalTextAlignment = value;
		}

    }
}
