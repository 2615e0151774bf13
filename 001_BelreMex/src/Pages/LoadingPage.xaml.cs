/*
 * Popup that hands its message to the Progress element once, when it is constructed.
 */
using Xamarin.Forms.Xaml;

namespace BelreMex.Pages
{
    /// <summary>
    /// 処理中のメッセージを出すポップアップ (PopPopupAsync で閉じる)
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public LoadingPage(string message)
        {
            InitializeComponent();
            Progress.UpdateMessage(message);
        }
    }
}
