/*
 * A Frame the user drags vertically between three resting positions by changing TranslationY. Each
 * position is an offset computed from the current Height, so the offset is reapplied whenever the
 * size changes. A drag follows the finger within the allowed range and, when released, snaps to
 * the nearest position.
 */
using System;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// 画面下から引き出すシート。上・中 (高さの MiddlePercentage)・下 (BottomMargin だけ見える) の位置にドラッグで止まる
    /// BaseContentPage.ShowSheetView で親の高さから TopMargin を除いた大きさに置く
    /// </summary>
    public class BottomSheetView : Frame
    {
        public enum State { Top, Middle, Bottom }

        /// <summary>
        /// Starts at Middle; kept apart from TranslationY so a resize can reapply the same
        /// position.
        /// </summary>
        State sheetState = State.Middle;
        double panStart;

        public BottomSheetView()
        {
            HasShadow = false;
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += Handle_PanUpdated;
            GestureRecognizers.Add(pan);
        }

        public double TopMargin { get; set; }
        public double BottomMargin { get; set; } = 60;
        public double MiddlePercentage { get; set; } = 0.4;

        public State SheetState
        {
            get => sheetState;
            set
            {
                sheetState = value;
                TranslationY = Offset(value);
            }
        }

        /// <summary>置いた位置からの下への移動量</summary>
        double Offset(State state)
        {
            switch (state)
            {
                case State.Top: return 0;
                // With Height 500 and MiddlePercentage 0.4 the offset is 300, leaving 200 (40%)
                // visible.
                case State.Middle: return Height * (1 - MiddlePercentage);
                // Bottom leaves BottomMargin visible: Height 500 with margin 60 gives 440; a sheet
                // shorter than the margin gets 0 instead of a negative offset.
                default: return Math.Max(0, Height - BottomMargin);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Offsets applied before layout are not based on the final height; this reapplies the
            // stored state once the real size is known.
            TranslationY = Offset(sheetState);
        }

        void Handle_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // Records where the sheet was, because TotalY is measured from the start of
                    // the gesture.
                    panStart = TranslationY;
                    break;
                case GestureStatus.Running:
                    // Clamped between Top (0) and the Bottom offset, so the sheet can't be dragged
                    // above its placed position or below the point where BottomMargin stays
                    // visible.
                    TranslationY = Math.Min(Math.Max(0, panStart + e.TotalY), Offset(State.Bottom));
                    break;
                case GestureStatus.Completed:
                    // 一番近い位置に止める
                    var nearest = State.Top;
                    foreach (State state in Enum.GetValues(typeof(State)))
                    {
                        // Strict less-than keeps the earlier state on a tie, so equal distances
                        // prefer Top, then Middle. Example: Height 500 and TranslationY 350 give
                        // distances Top 350, Middle 50 and Bottom 90, so Middle wins.
                        if (Math.Abs(Offset(state) - TranslationY) < Math.Abs(Offset(nearest) - TranslationY)) nearest = state;
                    }
                    SheetState = nearest;
                    break;
            }
        }
    }
}
