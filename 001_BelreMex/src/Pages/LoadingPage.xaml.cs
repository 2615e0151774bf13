using Rg.Plugins.Popup.Pages;

namespace BelreMex.Pages
{
    /// <summary>
    /// 処理中の表示 (メッセージ付き)。PopPopupAsync で閉じる
    /// </summary>
    public partial class LoadingPage : PopupPage
    {
        public LoadingPage(string message)
        {
            InitializeComponent();
            Progress.UpdateMessage(message);
        }
    }
}
