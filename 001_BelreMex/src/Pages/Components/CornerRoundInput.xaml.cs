/*
 * Looks like an input but is a clickable view. Text and TextPlaceholder are stored in fields, and
 * every assignment calls Show, which puts one of the two into the Value label.
 */
using BelreMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages.Components
{
    /// <summary>
    /// 入力欄の形をした選択ボタン (タップで Clicked。空なら TextPlaceholder を出す)
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CornerRoundInput : ClickableView
    {
        string _text, _placeholder;

        public CornerRoundInput()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => _text;
            set { _text = value; Show(); }
        }

        public string TextPlaceholder
        {
            get => _placeholder;
            set { _placeholder = value; Show(); }
        }

        public FontAttributes TextFontAttributes
        {
            get => Value.FontAttributes;
            set => Value.FontAttributes = value;
        }

        void Show()
        {
            // Whitespace-only text counts as empty: Text = "  " shows the placeholder in gray,
            // while any other text appears in black.
            var empty = string.IsNullOrWhiteSpace(_text);
            Value.Text = empty ? _placeholder : _text;
            Value.TextColor = empty ? Color.Gray : Color.Black;
        }
    }
}
