/*
 * Shows one of two views in a single container, chosen by a segmented control: both views are
 * built once in the constructor and swapped into the container whenever the selected segment
 * changes.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelreMex.Pages.Safety
{
    public partial class SafetyPage : BaseContentPage
    {
        SafetyViewPersonWriteView WriteView;
        SafetyViewPersonLoadView LoadView;

        public SafetyPage()
        {
            InitializeComponent();
            AutoReload = false;
            WriteView = new SafetyViewPersonWriteView();
            LoadView = new SafetyViewPersonLoadView(this);
            SegControl.OnSegmentSelected += Handle_ValueChanged;
            // Called directly with null arguments so the view for the initially selected segment
            // appears before any tap; the handler ignores both arguments.
            Handle_ValueChanged(null, null);
        }

        protected override async Task<bool> LoadingAsync()
        {
            // Reports completion at once without loading anything.
            return true;
        }

        void Handle_ValueChanged(object sender, EventArgs e)
        {
            // Clearing first keeps exactly one view in the container; the same two instances are
            // reused rather than rebuilt.
            SegContent.Children.Clear();
            // Index 0 shows the load view; every other index shows the write view.
            if (SegControl.SelectedSegment == 0)
            {
                // 安否確認
                SegContent.Children.Add(LoadView);
            }
            else
            {
                // 安否報告
                SegContent.Children.Add(WriteView);
            }
        }
    }
}
