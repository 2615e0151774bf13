// Stand-in for BottomNavigationBar (the C# port, plus the app fork's RootToSelected).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using BottomNavigationBar.Listeners;

namespace BottomNavigationBar
{
    public class BottomBar : RelativeLayout
    {
        IOnTabClickListener listener;
        BottomBarTab[] items = new BottomBarTab[0];

        public BottomBar(Context context) : base(context)
        {
            ItemContainer = new LinearLayout(context);
            AddView(ItemContainer);
        }

        public ViewGroup ItemContainer { get; }
        public int CurrentTabPosition { get; private set; }

        /// <summary>The current tab was tapped again.</summary>
        public event EventHandler RootToSelected;

        public void SetOnTabClickListener(IOnTabClickListener listener)
        {
            this.listener = listener;
            if (listener != null && items.Length > 0) listener.OnTabSelected(CurrentTabPosition);
        }

        public void UseFixedMode() { }
        /// <summary>
        /// The fixed mode and both colors are dropped; the library's BottomBar uses them to style
        /// its tabs.
        /// </summary>
        public void SetFixedInactiveIconColor(Color color) { }
        public void SetActiveTabColor(Color color) { }

        /// <summary>One view per tab in ItemContainer; PerformClick on it is a tap.</summary>
        public void SetItems(BottomBarTab[] tabs)
        {
            while (ItemContainer.GetChildAt(0) is View old) ItemContainer.RemoveView(old);
            items = tabs;
            for (int i = 0; i < tabs.Length; i++)
            {
                int position = i;
                var tab = new View(Context);
                tab.Click += (s, e) => Tap(position);
                ItemContainer.AddView(tab);
            }
        }

        /// <summary>OnTabSelected when the position changes, OnTabReSelected when it is the current one.</summary>
        public void SelectTabAtPosition(int position, bool animate)
        {
            if (position < 0 || position >= items.Length)
                throw new InvalidOperationException($"Can't select tab at position {position}. This BottomBar has no items at that position.");
            bool changed = position != CurrentTabPosition;
            CurrentTabPosition = position;
            if (changed) listener?.OnTabSelected(position);
            else listener?.OnTabReSelected(position);
        }

        void Tap(int position)
        {
            bool again = position == CurrentTabPosition;
            SelectTabAtPosition(position, true);
            if (again) RootToSelected?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BottomBarTab
    {
        /// <summary>
        /// The icon and title are dropped, so tab views show neither; the library's tabs draw both.
        /// </summary>
        public BottomBarTab(Drawable icon, string title) { }
    }
}

namespace BottomNavigationBar.Listeners
{
    public interface IOnTabClickListener
    {
        void OnTabSelected(int position);
        void OnTabReSelected(int position);
    }
}
