/*
 * Footer view whose Message property reads and writes MessageLabel's text directly, with no
 * bindable property behind it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages
{
    /// <summary>
    /// リストの下に出すメッセージ
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListFooterView : ContentView
    {
        public ListFooterView()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return MessageLabel.Text; }
            set { MessageLabel.Text = value; }
        }
    }
}
