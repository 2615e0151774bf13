/*
 * Loads the shelter list for the user's language as JSON, stores it in StatusList and shows it in
 * the Shelter list grouped by city. LoadingAsync is the only place StatusList is filled. It then
 * calls SegControl_OnSegmentSelected to draw the selected segment, so later segment changes
 * refilter the stored list without another request. Segment 0 shows entries whose Open is set, and
 * any other segment shows entries with an empty Open. Only the parameterless constructor wires
 * pull-to-refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using BelreMex.Items;
using BelreMex.Views;
using BelreMex.Pages.Components;
using BelreMex.Common;

namespace BelreMex.Pages.Shelter
{
    public partial class ShelterPage : BaseContentPage
    {
        #region フィールド
        int StartSegumentTab = 0;
        List<ShelterSoltetiaNetItems> StatusList = null;
        #endregion

        #region デフォルトコンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ.
        /// </summary>
        public ShelterPage()
        {
            InitializeComponent();
            // Refresh reruns LoadingAsync; on failure a modal error appears and the list already
            // shown stays in place.
            Shelter.RefreshCommand = new Command(async () => {
                if (!await LoadingAsync()) {
                    Common.Functions.ModalErrorMessage(this, Localization.Translate.Get("NetworkError"), Localization.Translate.Get("LoadingNetworkError"), false);
                }
                // Runs after both success and failure, so the refresh indicator always stops.
                Shelter.IsRefreshing = false;
            });
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="segumentTab">セグメントページャNoの値</param>
        public ShelterPage(int segumentTab)
        {
            InitializeComponent();
            // The segment is chosen before any data exists; the handler's null check on StatusList
            // makes that selection draw nothing until a load succeeds.
            SegControl.SelectedSegment = segumentTab;
            Shelter.ParentPage = this;
        }
        #endregion

        #region 初期化処理
        protected override async System.Threading.Tasks.Task<bool>LoadingAsync()
        {
            string urlPath = App.WebRequest.GetUrl("data/json/shelter/" + App.User.Lang + ".json", null);
            string shelterJson = await App.WebRequest.GetAsync(urlPath, null, 5);

            List<ShelterSoltetiaNetItems> statusList;
            // A failed deserialize leaves StatusList unchanged, so an earlier successful load
            // stays on screen while the footer shows the network error.
            if (!Common.Functions.DeserializeObject<List<ShelterSoltetiaNetItems>>(shelterJson, out statusList)) {
                Device.BeginInvokeOnMainThread(() => {
                    Shelter.ListFooter.Message = Localization.Translate.Get("LoadingNetworkError");
                    Shelter.ListFooter.IsVisible = true;
                });
                return false;
            }
            // Must be set before the handler call below, which reads StatusList.
            StatusList = statusList;

            // Passes a null sender to reuse the handler for drawing the segment that is currently
            // selected.
            SegControl_OnSegmentSelected(null, new SegmentSelectEventArgs { NewValue = SegControl.SelectedSegment });

            return true;
        }
        #endregion

        #region セグメントコントローラー選択時イベント
        void SegControl_OnSegmentSelected(object sender, SegmentSelectEventArgs e)
        {
            if (StatusList == null) { return; }

            // 避難場所一覧
            if (e.NewValue == 0) {
                Device.BeginInvokeOnMainThread(() => {
                    // GroupBy keeps source order, so each city group is already in ClassCode then
                    // ClassNumber order, and groups appear in the order of their first sorted
                    // entry.
                    var viewItems = StatusList.Where(p => !String.IsNullOrEmpty(p.Open))
                    .OrderBy(p => p.ClassCode).ThenBy(p => p.ClassNumber)
                    .GroupBy(p => p.CityName).Select(p => new ObservableGroupCollection<string, ShelterSoltetiaNetItems>(p)).ToList();

                    Shelter.ItemsSource = viewItems;
                    Shelter.ListFooter.Message = Localization.Translate.Get("NoShelterList");
                    // The footer shows only when there are no groups; if every entry has Open set,
                    // segment 0 shows items and any other segment shows this message.
                    Shelter.ListFooter.IsVisible = (viewItems.Count == 0);
                });
            }
            // 避難所一覧
            else {
                Device.BeginInvokeOnMainThread(() => {
                    var viewItems = StatusList.Where(p => String.IsNullOrEmpty(p.Open))
                    .OrderBy(p => p.ClassCode).ThenBy(p => p.ClassNumber)
                    .GroupBy(p => p.CityName).Select(p => new ObservableGroupCollection<string, ShelterSoltetiaNetItems>(p)).ToList();

                    Shelter.ItemsSource = viewItems;
                    Shelter.ListFooter.Message = Localization.Translate.Get("NoShelterList");
                    Shelter.ListFooter.IsVisible = (viewItems.Count == 0);
                });
            }
        }
        #endregion
    }
}
