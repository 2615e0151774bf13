/*
 * A Xamarin.Forms view with no behaviour in code. Its constructor only builds the layout defined
 * in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Views
{
    //ビュー読み込みビューをプログラム側から操作する際に用いるクラス
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingView : ContentView
    {
        #region 初期化

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public LoadingView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
