using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// 文中のURLをタップできるラベル。タップで Command にURLを渡す
    /// </summary>
    public class LinkerLabel : Label
    {
        static readonly Regex UrlPattern = new Regex(@"https?://[^\s<>""]+");

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(LinkerLabel), null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        // Label's own Text and FormattedText clear each other, so the text is kept here and shown as FormattedText.
        public static new readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(LinkerLabel), null,
            propertyChanged: (bindable, oldValue, newValue) => ((LinkerLabel)bindable).FormattedText = newValue == null ? null : ((LinkerLabel)bindable).Linked((string)newValue));

        public new string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        FormattedString Linked(string text)
        {
            var formatted = new FormattedString();
            var start = 0;
            foreach (Match match in UrlPattern.Matches(text))
            {
                formatted.Spans.Add(new Span { Text = text.Substring(start, match.Index - start) });
                var link = new Span { Text = match.Value, TextColor = Color.Blue, TextDecorations = TextDecorations.Underline };
                var url = match.Value;
                link.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Command?.Execute(url)) });
                formatted.Spans.Add(link);
                start = match.Index + match.Length;
            }
            formatted.Spans.Add(new Span { Text = text.Substring(start) });
            return formatted;
        }
    }
}
