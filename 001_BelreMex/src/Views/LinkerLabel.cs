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

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == TextProperty.PropertyName && Text != null)
            {
                FormattedText = Linked(Text);
            }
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
