/*
 * A Xamarin.Forms view pairs a message label with a progress bar. The optional constructor
 * argument sets the starting text. Both update methods queue their change onto the main thread, so
 * background work can call them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Views
{
    //プログレスバー付Viewをプログラム側から操作する際に用いるクラス
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingProgressView : ContentView
    {
        #region 初期化

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public LoadingProgressView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        public LoadingProgressView(string message)
        {
            InitializeComponent();
            // Message can only be set after InitializeComponent has created the named elements
            // from XAML.
            this.Message.Text = message;
        }

        #endregion

        #region 表示の更新

        /// <summary>
        /// 表示メッセージを変更する
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        public void UpdateMessage(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.Message.Text = message;
            });
        }

        /// <summary>
        /// インジゲーターを更新する
        /// </summary>
        /// <param name="progressPercentage">進捗率</param>
        public void UpdateIndicator(int progressPercentage)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The percentage becomes a proportional width. For example, 45 gives 45 / 100.0 =
                // 0.45 of the layout's width at full height, and the bar is anchored at the left
                // edge.
                AbsoluteLayout.SetLayoutBounds(this.Indicator, new Rectangle(0, 0, progressPercentage / 100.0, 1));
            });
        }

        #endregion
    }
}
