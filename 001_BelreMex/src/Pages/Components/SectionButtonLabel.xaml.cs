/*
 * A StackLayout that pairs an icon with a title label. Its text, font, alignment and image
 * properties write straight through to the named TitleLabel and Icon elements. Clicks that reach
 * Handle_Clicked from the inner markup are raised again through the public Clicked event.
 */
using System;
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Components
{
    public partial class SectionButtonLabel : StackLayout
    {

        /// <summary>
        /// Starts with an empty delegate, so raising the event needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event EventHandler<EventArgs> Clicked = delegate { };

        public SectionButtonLabel()
        {
            InitializeComponent();
        }

        public string Text
        {
            get
            {
                return TitleLabel.Text;
            }
            set
            {
                TitleLabel.Text = value;
            }
        }
        public double FontSize
        {
            get
            {
                return TitleLabel.FontSize;
            }
            set
            {
                TitleLabel.FontSize = value;
            }
        }
        public FontAttributes FontAttributes
        {
            get
            {
                return TitleLabel.FontAttributes;
            }
            set
            {
                TitleLabel.FontAttributes = value;
            }
        }
        public TextAlignment TextAlignment
        {
            get
            {
                return TitleLabel.HorizontalTextAlignment;
            }
            set
            {
                TitleLabel.HorizontalTextAlignment = value;
            }
        }
        public ImageSource ButtonImage
        {
            get
            {
                return Icon.Source;
            }
            set
            {
                Icon.Source = value;
            }
        }

        // Created method event Clicked
        void Handle_Clicked(object sender, EventArgs e)
        {
            // Passes on the original sender, so subscribers see the inner element that was tapped
            // rather than this layout.
            Clicked(sender, e);
        }
    }
}
