/*
 * A clickable button that combines an icon with a text label. Each property reads and writes the
 * named ContentArea, Icon or Title element directly, so the values live in those elements and not
 * in fields of this class. Border settings are stored as AiForms.Effects.Border attached values on
 * the button itself. The icon image comes from the binding context, so the string form of a bound
 * object chooses the picture.
 */
using BelreMex.Views;
using Xamarin.Forms;


namespace BelreMex.Pages.Components
{

    public partial class ImageButton : ClickableView
    {
        public ImageButton()
        {
            InitializeComponent();
        }

        public LayoutOptions Horizontal
        {
            get
            {
                return this.ContentArea.HorizontalOptions;
            }
            set
            {
                ContentArea.HorizontalOptions = value;
            }
        }

        public bool ImageVisible
        {
            get
            {
                return this.Icon.IsVisible;
            }
            set
            {
                Icon.IsVisible = value;
            }
        }

        public string Text
        {
            get
            {
                return Title.Text;
            }
            set
            {
                Title.Text = value;
                // Setting the text also puts the button in the accessibility tree and reuses the
                // same text as its help text, so screen readers can announce the label.
                SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                SetValue(AutomationProperties.HelpTextProperty, value);
            }
        }

        public Thickness TextMargin
        {
            get
            {
                return Title.Margin;
            }
            set
            {
                Title.Margin = value;
            }
        }

        public Color TextColor
        {
            get
            {
                return Title.TextColor;
            }
            set
            {
                Title.TextColor = value;
            }
        }

        public double TextFontSize
        {
            get
            {
                return Title.FontSize;
            }
            set
            {
                Title.FontSize = value;
            }
        }

        public LineBreakMode TextLineBreakMode
        {
            get
            {
                return Title.LineBreakMode;
            }
            set
            {
                Title.LineBreakMode = value;
            }
        }

        public double BorderRadius
        {
            get
            {
                // Radius, width and color are attached values held on this view rather than on the
                // inner elements, so each getter reads back exactly what its setter stored here.
                return AiForms.Effects.Border.GetRadius(this);
            }
            set
            {
                AiForms.Effects.Border.SetRadius(this, value);
            }
        }

        public double BorderWidth
        {
            get
            {
                return AiForms.Effects.Border.GetWidth(this);

            }
            set
            {
                AiForms.Effects.Border.SetWidth(this, value);
            }
        }

        public Color BorderColor
        {
            get
            {
                return AiForms.Effects.Border.GetColor(this);

            }
            set
            {
                AiForms.Effects.Border.SetColor(this, value);
            }
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context keeps the current icon. Otherwise the context's ToString() result is
            // implicitly converted to an ImageSource, so a context string such as "home.png"
            // becomes the icon's source.
            if (BindingContext != null)
            {
                Icon.Source = BindingContext.ToString();
            }
        }
    }
}
