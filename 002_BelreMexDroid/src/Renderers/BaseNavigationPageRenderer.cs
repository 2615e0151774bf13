/*
 * Runs for every NavigationPage in the app. After each push it looks on the pushed page for a
 * toolbar item with Priority 1. It shows that item's file icon as the toolbar logo, and a tap on
 * the logo pops a modal page. The item is then removed, so it is not drawn as an ordinary toolbar
 * button. The LogoClick field keeps the last handler so the next push can detach it before
 * attaching a new one. Popping to the root resets the logo.
 */
using Android.Content;
using Android.Views;
using Java.Interop;
using BelreMex.Droid.Renderers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using AToolbar = AndroidX.AppCompat.Widget.Toolbar;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(BaseNavigationPageRenderer))]
namespace BelreMex.Droid.Renderers
{
    /// <summary>
    /// 
    /// NavigationPage生成後に実行したい処理があった場合にOverrideを行います。
    /// 戻るボタンを生成しない（NoBackButtonSupportを使用しない）場合は、
    /// 使用しないでください
    /// 
    /// </summary>
    [Preserve(AllMembers = true)]
    public class BaseNavigationPageRenderer : NavigationPageRenderer
    {
        private IPageController PageController => Element as IPageController;

        private NavigationPage FormePage => Element as NavigationPage;

        /// <summary>
        /// ロゴに登録したクリックイベント (次のPushで外す)
        /// </summary>
        private EventHandler LogoClick;

        public BaseNavigationPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
        }


        /// <summary>
        /// The logo work runs right after the base call returns, without awaiting the transition
        /// task. The caller gets that same task back.
        /// </summary>
        protected override Task<bool> OnPushAsync(Page page, bool animated)
        {
            //画面遷移
            var ret = base.OnPushAsync(page, animated);


            //NavigationBarを取得する
            var actionBarView = FindViewById<AToolbar>(Resource.Id.action_bar);

            //ToolbarItemにPriorityを登録している場合(ドキュメントを見る限りでは描画時に昇順でソートされるため上から順）
            var toolbarItem = page.ToolbarItems.Where(x => x.Priority.Equals(1)).FirstOrDefault();


            //画像を変更する
            if (actionBarView != null && toolbarItem != null)
            {
                // The item's icon must be a FileImageSource whose File is a drawable resource
                // name. GetIdentifier turns that name into a resource id, and it returns 0 when no
                // drawable of that name exists.
                var source = toolbarItem.IconImageSource as FileImageSource;

                int logoResId = Resources.GetIdentifier(source.File, "drawable", Context.PackageName);

                actionBarView.SetLogo(logoResId);

                // Takes the toolbar's child at index 1 as the logo view, which depends on the
                // toolbar's child order once a logo has been set.
                var logo = actionBarView.GetChildAt(1);
                //クリックイベントを登録 (前のページのイベントは外す)
                logo.Click -= LogoClick;
                // The handler captures this page and this logo view. When tapped, it starts the
                // modal pop without awaiting it and sets the logo's right margin back to 0.
                LogoClick = (sender, e) =>
                {
                    //遷移：遷移方向はツールバー判定
                    _ = page.Navigation.PopModalAsync(App.Animation);

                    var originParams = (ViewGroup.MarginLayoutParams)logo.LayoutParameters;
                    originParams.SetMargins(originParams.LeftMargin, originParams.TopMargin, 0, originParams.BottomMargin);

                };
                logo.Click += LogoClick;

                var orginParams = (ViewGroup.MarginLayoutParams)logo.LayoutParameters;
                // The right margin is set to 64 pixels, not dp, so a later push does not add to it.
                orginParams.SetMargins(orginParams.LeftMargin, orginParams.TopMargin, 64, orginParams.BottomMargin);
                // Assigning the parameters back to the view makes the new margins take effect in
                // the next layout.
                logo.LayoutParameters = orginParams;

                //画像獲得後は不要なのでNavigationAtemから削除する
                page.ToolbarItems.Remove(toolbarItem);
            }

            return ret;
        }

        /// <summary>
        /// After starting the base pop, passes resource id 0 to SetLogo to reset the logo set
        /// during earlier pushes.
        /// </summary>
        protected override Task<bool> OnPopToRootAsync(Page page, bool animated)
        {
            var ret = base.OnPopToRootAsync(page, animated);

            //RootPageに戻れば
            var actionBarView = FindViewById<AToolbar>(Resource.Id.action_bar);
            if (actionBarView != null)
            {
                actionBarView.SetLogo(0);
            }

            return ret;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
