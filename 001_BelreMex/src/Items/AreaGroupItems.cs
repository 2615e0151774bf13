/*
 * A titled group of area rows that keeps its own open or shut state and tells bindings when that
 * state changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BelreMex.Items
{
    /// <summary>
    /// One group of areas, folded open or shut.
    /// </summary>
    public class AreaGroupItems : ObservableCollection<AreaItems>
    {
        bool expanded;

        public AreaGroupItems(string title, bool expanded)
        {
            Title = title;
            this.expanded = expanded;
        }

        public string Title { get; }

        /// <summary>
        /// The group's rows are shown.
        /// </summary>
        public bool Expanded
        {
            get => expanded;
            set
            {
                expanded = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Expanded)));
                // StateIcon is derived from Expanded and has no setter, so without this notice a
                // bound arrow would keep its old icon.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StateIcon)));
            }
        }

        public string StateIcon => Expanded ? "ic_arrow_up" : "ic_arrow_down";
    }
}
