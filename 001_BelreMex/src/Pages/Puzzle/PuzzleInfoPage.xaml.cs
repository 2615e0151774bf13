/*
 * Shows a puzzle item held in BindingContext and opens it for play. The refresh handler given at
 * construction is passed to the play page, and the clicked view's ClassId sets the piece count
 * before the play page is pushed modally.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelreMex.Items;
using BelreMex.Common;
using BelreMex.Pages.Components;
using BelreMex.Localization;

namespace BelreMex.Pages.Puzzle
{
    public partial class PuzzleInfoPage : BaseContentPage
    {
        /// <summary>
        /// Starts as an empty handler, so pages built with the parameterless constructor still pass
        /// a callable handler on.
        /// </summary>
        public event EventHandler RefreshHandler = (b, c) => { };
        public PuzzleInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初期化付きコンストラクタ
        /// </summary>
        /// <param name="refreshHandler">リフレッシュイベント</param>
        public PuzzleInfoPage(EventHandler refreshHandler)
        {
            InitializeComponent();
            RefreshHandler = refreshHandler;

            // 指定したアスペクト比で高さを決める
            ImageBox.HeightRequest = Application.Current.MainPage.Width
                / 16d * 9d;
        }

        protected async override Task<bool> LoadingAsync()
        {
            // Nothing is loaded here; it reports success at once.
            return true;
        }

        /// <summary>
        /// 画面回転のイベント
        /// </summary>
        private void Handle_SizeChanged(object sender, EventArgs e)
        {
            Functions.ViewSizeChanged(sender, e);
        }

        /// <summary>
        /// パズルを遊ぶ間隔を決めボタンのイベント
        /// </summary>
        /// <param name="sender">送り主</param>
        /// <param name="e">イベント引数</param>
        private void Handle_Clicked(object sender, EventArgs e)
        {
            // Ignores the tap when App.Processing reports that a run is not possible.
            if (!App.Processing.RunPossible())
                return;

            var view = sender as View;
            // A ClassId that is not a number leaves parts at 0.
            int.TryParse(view.ClassId, out int parts);

            // The item is dereferenced below, so BindingContext must hold a PuzzleItems.
            var item = BindingContext as PuzzleItems;
            var page = new PuzzlePage(item, RefreshHandler)
            {
                Title = Translate.Get("PagePlayPuzzle"),
                Parts = parts,
                Url = item.ImageSource,
                PuzzleName = item.Name,
            };
            // Init is called only after the initializer has set Parts, Url and PuzzleName.
            page.Init();

            var modalPage = new DialogNavigationPage(page, true);
            // The push is not awaited, so the handler returns before the page appears.
            Navigation.PushModalAsync(modalPage, App.Animation);
        }
    }
}
