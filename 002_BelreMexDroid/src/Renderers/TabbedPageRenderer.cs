/*
 * Replaces the standard TabbedPage look on Android with a BottomNavigationBar BottomBar pinned to
 * the bottom, with one tab per child page. Each tab takes its icon from the page's Icon file name
 * and its label from the page's Title. A tab tap reaches OnTabSelected, and ShowPage then hides
 * the current page's renderer view and creates or reuses the chosen page's renderer. It also
 * updates the element's CurrentPage and SelectedItem. OnLayout measures the bar, places it at the
 * bottom and lays out the current page in the space above it, in dp. The bar's RootToSelected
 * event pops the current tab's navigation stack to its root.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using BottomNavigationBar;
using BottomNavigationBar.Listeners;
using Java.Interop;
using BelreMex;
using BelreMex.Common;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TabbedPage), typeof(BelreMex.Droid.Renderers.TabbedPageRenderer))]
namespace BelreMex.Droid.Renderers
{
    class TabbedPageRenderer : VisualElementRenderer<TabbedPage>, IOnTabClickListener
    {
        #region プロパティ
        /// <summary>
        /// タブの色
        /// </summary>
        private Android.Graphics.Color ActiveTabColor = Constants.ThemeColor.ToAndroid();
        /// <summary>
        /// タブの背景色
        /// </summary>
        private Android.Graphics.Color BackgroundColor = Xamarin.Forms.Color.White.ToAndroid();
        /// <summary>
        /// タブのアイコンの色
        /// </summary>
        private Android.Graphics.Color InactiveIconColor = Xamarin.Forms.Color.FromHex("#99A3A4").ToAndroid();

        /// <summary>
        /// 現在のタブ
        /// </summary>
        private BottomNavigationBar.BottomBar TabBottomBar;

        /// <summary>
        /// 現在表示最中のページ
        /// </summary>
        private Page CurrentPage;

        /// <summary>
        /// TabbedPageの生成が終了したか
        /// </summary>
        private bool IsInstance = false;

        /// <summary>
        /// TabbedPage
        /// </summary>
        private TabbedPage Page => Element;
        #endregion

        public TabbedPageRenderer(Context context) : base(context)
        {
            // Turning AutoPackage off stops the base renderer from adding child renderers itself.
            // This class adds page views only when a tab is shown.
            AutoPackage = false;
        }



        /// <summary>
        /// Starts at -1 so the first selection of any tab counts as a change in ShowPage.
        /// </summary>
        private int _lastSelectedTabIndex = -1;
        /// <summary>
        /// Called by the BottomBar, because this renderer is its tab click listener.
        /// </summary>
        public void OnTabSelected(int position)
        {
            //ページ切り替え
            LoadPageContent(position);
        }

        public void OnTabReSelected(int position)
        {
        }

        /// <summary>
        /// The old element's page view and bar are removed before a new bar is built for the new
        /// element.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                ClearElement(e.OldElement);
            }

            if (e.NewElement != null)
            {
                InitializeElement(e.NewElement);
            }
        }

        /// <summary>
        /// Detaches RootTo first so the bar cannot call back into a renderer being disposed. Page
        /// and bar views are cleared only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (TabBottomBar != null)
            {
                TabBottomBar.RootToSelected -= RootTo;
            }

            if (disposing)
            {
                ClearElement(Element);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeps the bar in step when SelectedItem is set from Forms code. The position check
        /// avoids re-selecting the tab the bar already shows.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName.Equals("SelectedItem"))
            {
                var position = Element.Children.IndexOf((Xamarin.Forms.Page)Page.SelectedItem);
                if (TabBottomBar != null && TabBottomBar.CurrentTabPosition != position)
                {
                    TabBottomBar.SelectTabAtPosition(position, false);
                }
            }
        }

        /// <summary>
        /// Needs TabBottomBar to exist whenever Element is set. The bar is measured twice: first
        /// with AtMost to learn its item row height, then exactly at that height.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (Element == null)
            {
                return;
            }

            var width = r - l;
            var height = b - t;
            TabBottomBar.Measure(
                MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost)
            );
            TabBottomBar.Measure(
                MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(TabBottomBar.ItemContainer.MeasuredHeight, MeasureSpecMode.Exactly)
            );
            var tabHeight = TabBottomBar.ItemContainer.MeasuredHeight;
            TabBottomBar.Layout(0, b - tabHeight, width, b);
            TabBottomBar.SetBackgroundColor(BackgroundColor);

            // Forms layout uses dp. For example, a 1080 × 1920 px area with a 168 px bar at
            // density 3.0 gives the page 360 × 584 dp.
            float dp = Context.ApplicationContext.Resources.DisplayMetrics.Density;
            var dpWidth = width / dp;
            var dpHeight = (height - tabHeight) / dp;

            // Removing before adding keeps exactly one RootTo handler, although layout runs many
            // times.
            TabBottomBar.RootToSelected -= RootTo;
            TabBottomBar.RootToSelected += RootTo;

            if (CurrentPage != null)
            {
                IVisualElementRenderer currentPageRenderer = Platform.GetRenderer(CurrentPage);
                currentPageRenderer.Element.Measure(dpWidth, dpHeight, MeasureFlags.None);
                currentPageRenderer.Element.Layout(new Xamarin.Forms.Rectangle(0, 0, dpWidth, dpHeight));
                currentPageRenderer.UpdateLayout();
            }
        }

        /// <summary>
        /// Pops only when the current tab has pages above its root, and the pop task is not
        /// awaited.
        /// </summary>
        private void RootTo(object sender, EventArgs e)
        {
            if (Element.CurrentPage != null && Element.CurrentPage.Navigation.NavigationStack.Count() > 1)
            {
                Element.CurrentPage.Navigation.PopToRootAsync();
            }
        }

        #region ページ制御メソッド
        private void InitializeElement(TabbedPage element)
        {
            PopulateChildren(element);
        }

        /// <summary>
        /// Any previous bar is detached before a fresh one is built from the element's current
        /// children.
        /// </summary>
        private void PopulateChildren(TabbedPage element)
        {
            if (TabBottomBar != null)
            {
                TabBottomBar.RemoveFromParent();
            }

            TabBottomBar = CreateBottomBar(element.Children);
            AddView(TabBottomBar);
            TabBottomBar.SetActiveTabColor(ActiveTabColor);
        }

        /// <summary>
        /// The bar is removed and disposed only inside the CurrentPage branch, so it is torn down
        /// only after a page has been shown.
        /// </summary>
        private void ClearElement(TabbedPage element)
        {
            if (CurrentPage != null)
            {
                var oldPageRenderer = Platform.GetRenderer(CurrentPage);
                if (oldPageRenderer != null)
                {
                    oldPageRenderer.View?.RemoveFromParent();
                    oldPageRenderer = null;
                    CurrentPage = null;
                }

                if (TabBottomBar != null)
                {
                    TabBottomBar.RemoveFromParent();
                    TabBottomBar.Dispose();
                    TabBottomBar = null;
                }
            }
        }

        /// <summary>
        /// The bar starts on the tab at index 2, so the TabbedPage needs at least three children.
        /// </summary>
        private BottomNavigationBar.BottomBar CreateBottomBar(System.Collections.Generic.IEnumerable<Page> pages)
        {
            var bar = new BottomNavigationBar.BottomBar(Context);
            bar.SetOnTabClickListener(this);
            bar.UseFixedMode();
            bar.SetFixedInactiveIconColor(InactiveIconColor);

            PopulateBottomBarItems(bar, pages);
            bar.ItemContainer.SetBackgroundColor(BackgroundColor);
            bar.SelectTabAtPosition(2, false);

            // Page loads that run before this flag is set send no Appearing or Disappearing
            // events.
            IsInstance = true;

            return bar;
        }

        private void PopulateBottomBarItems(BottomNavigationBar.BottomBar bar, System.Collections.Generic.IEnumerable<Page> pages)
        {
            // Each page's Icon is cast to its file name string and looked up through
            // ResourceManager.GetDrawable. The tabs keep the same order as the children.
            var pageTab = pages.Select(x => new BottomNavigationBar.BottomBarTab(ResourceManager.GetDrawable(Context, (string)x.Icon), x.Title));

            bar.SetItems(pageTab.ToArray());
        }

        private void LoadPageContent(int position)
        {
            ShowPage(position);
        }

        /// <summary>
        /// Tapping the tab that is already shown does nothing. Otherwise CurrentPage and
        /// SelectedItem are set here first, and set again by LoadPageContent after the page view is
        /// shown.
        /// </summary>
        private void ShowPage(int position)
        {
            if (position != _lastSelectedTabIndex)
            {
                Element.CurrentPage = Element.Children[position];
                Element.SelectedItem = Element.Children[position];

                if (Element.CurrentPage != null)
                {
                    LoadPageContent(Element.CurrentPage);
                }
            }

            _lastSelectedTabIndex = position;
        }

        /// <summary>
        /// Order matters: the old page must be hidden while CurrentPage still points to it, and
        /// only then is CurrentPage replaced and loaded.
        /// </summary>
        private void LoadPageContent(Page page)
        {
            UnloadCurrentPage();
            CurrentPage = page;
            LoadCurrentPage();
            Element.CurrentPage = CurrentPage;
            Element.SelectedItem = CurrentPage;
        }

        /// <summary>
        /// A page's first display creates its renderer, registers it and adds its view as a child.
        /// Later displays reuse that view, and only NavigationPage children get a manual Appearing
        /// event.
        /// </summary>
        private void LoadCurrentPage()
        {
            var pageRenderer = Platform.GetRenderer(CurrentPage);
            if (pageRenderer == null)
            {
                pageRenderer = Platform.CreateRendererWithContext(CurrentPage, Context);
                Platform.SetRenderer(CurrentPage, pageRenderer);
                AddView(pageRenderer.View);
            }
            else
            {
                if (IsInstance)
                {
                    (CurrentPage as NavigationPage)?.SendAppearing();
                }
            }
            pageRenderer.View.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// 現在表示中のページを非表示にする
        /// </summary>
        private void UnloadCurrentPage()
        {
            if (CurrentPage != null)
            {
                if (IsInstance)
                {
                    (CurrentPage as NavigationPage)?.SendDisappearing();
                }

                // Gone hides the old page and frees its layout space, but its view stays attached
                // so it can be shown again without being rebuilt.
                var pageRenderer = Platform.GetRenderer(CurrentPage);
                if (pageRenderer != null)
                {
                    pageRenderer.View.Visibility = ViewStates.Gone;
                }

            }
        }
        #endregion
    }
}
