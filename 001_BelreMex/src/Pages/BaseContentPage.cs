/*
 * Base page that runs the subclass's LoadingAsync each time the page appears, or only until one
 * load succeeds when AutoReload is false. Success is recorded in IsLoaded. The error view's Retry
 * swaps the error out for Loading, reloads, and then calls Enter, so tab pages that load in Enter
 * refresh as well. The helpers add or remove bottom sheets in a RelativeLayout and pop the modal
 * page when App.Processing allows it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelreMex.Views;

namespace BelreMex.Pages
{
    /// <summary>
    /// 画面の基底クラス。表示時に LoadingAsync を実行する
    /// </summary>
    public abstract class BaseContentPage : ContentPage
    {
        /// <summary>読み込み中の表示</summary>
        protected View Loading { get; } = new LoadingView();

        /// <summary>読み込み失敗の表示 (再読み込みボタン付き)</summary>
        protected View LoadingError { get; }

        /// <summary>表示のたびに読み込み直すか。Falseなら成功するまで</summary>
        protected bool AutoReload { get; set; } = true;

        bool IsLoaded;

        protected BaseContentPage()
        {
            var error = new LoadingErrorView();
            error.Retry += async (sender, e) =>
            {
                if (Content == LoadingError) Content = Loading;
                IsLoaded = await LoadingAsync();
                // タブのページは表示時 (Enter) に読み込む
                Enter();
            };
            LoadingError = error;
        }

        /// <summary>
        /// 画面の読み込み処理
        /// </summary>
        /// <returns>成功した場合True</returns>
        protected abstract Task<bool> LoadingAsync();

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // With AutoReload false, a previous success skips the reload; a failed load is tried
            // again at the next appearance.
            if (IsLoaded && !AutoReload) return;
            IsLoaded = await LoadingAsync();
        }

        /// <summary>タブが選ばれた</summary>
        public virtual void Enter()
        {
        }

        /// <summary>タブが選ばれなくなった</summary>
        public virtual void Exit()
        {
        }

        public View TitleView
        {
            get => NavigationPage.GetTitleView(this);
            set => NavigationPage.SetTitleView(this, value);
        }

        /// <summary>シートを画面下に表示する (表示中なら何もしない)</summary>
        protected void ShowSheetView(RelativeLayout layout, BottomSheetView sheet)
        {
            if (layout.Children.Contains(sheet)) return;
            // The sheet starts at TopMargin and fills the parent's width and remaining height, so
            // an 800-high parent with TopMargin 200 gives a 600-high sheet.
            layout.Children.Add(sheet, Constraint.Constant(0), Constraint.Constant(sheet.TopMargin),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height - sheet.TopMargin));
        }

        /// <summary>表示中のシートを外す</summary>
        protected void RemoveSheetView(RelativeLayout layout)
        {
            // ToList copies the sheets first, so removing them does not change the collection
            // being enumerated.
            foreach (var sheet in layout.Children.OfType<BottomSheetView>().ToList())
            {
                layout.Children.Remove(sheet);
            }
        }

        /// <summary>閉じるボタン</summary>
        protected void Handle_Close_Clicked(object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) return;
            Navigation.PopModalAsync(App.Animation);
        }
    }
}
