/*
 * A row of equal-width buttons, one column per option in Children; tapping a button sets
 * SelectedSegment to its index. Any change to Children rebuilds every button, and any change to
 * the selection, tint, selected text color or font size repaints them. A selection change also
 * raises OnSegmentSelected with the new index. Each button is matched to the selection by its grid
 * column, which equals its position in Children.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// 切り替えボタン。選ばれた番号が変わると OnSegmentSelected を通知する
    /// </summary>
    [ContentProperty(nameof(Children))]
    public class SegmentedControl : ContentView
    {
        /// <summary>
        /// Defaults to 0, so the first option starts selected; the changed callback runs only when
        /// the value actually changes, so tapping the already selected button raises no event.
        /// </summary>
        public static readonly BindableProperty SelectedSegmentProperty = BindableProperty.Create(nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), 0,
            propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).OnSelected((int)newValue));
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).UpdateColors());
        /// <summary>
        /// Text color of the selected button, white by default against the tint fill.
        /// </summary>
        public static readonly BindableProperty SelectedTextColorProperty = BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(SegmentedControl), Color.White,
            propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).UpdateColors());
        public static readonly BindableProperty DisabledColorProperty = BindableProperty.Create(nameof(DisabledColor), typeof(Color), typeof(SegmentedControl), Color.Gray);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SegmentedControl), 14d,
            propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).UpdateColors());

        public event EventHandler<SegmentSelectEventArgs> OnSegmentSelected;

        /// <summary>
        /// The grid that holds the buttons; it is the control's Content and is cleared and refilled
        /// in place rather than replaced.
        /// </summary>
        readonly Grid Buttons = new Grid { ColumnSpacing = 0 };

        public SegmentedControl()
        {
            Content = Buttons;
            // Any add, remove or replace in Children reruns Build, so options added one by one
            // from XAML rebuild the row each time.
            Children.CollectionChanged += (sender, e) => Build();
        }

        /// <summary>
        /// The ContentProperty attribute points here, so options written inside the control in XAML
        /// are added to this collection.
        /// </summary>
        public ObservableCollection<SegmentedControlOption> Children { get; } = new ObservableCollection<SegmentedControlOption>();

        public int SelectedSegment
        {
            get { return (int)GetValue(SelectedSegmentProperty); }
            set { SetValue(SelectedSegmentProperty, value); }
        }

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        public Color SelectedTextColor
        {
            get { return (Color)GetValue(SelectedTextColorProperty); }
            set { SetValue(SelectedTextColorProperty, value); }
        }

        public Color DisabledColor
        {
            get { return (Color)GetValue(DisabledColorProperty); }
            set { SetValue(DisabledColorProperty, value); }
        }

        /// <summary>
        /// Lets XAML give the size as a number or a named size such as Small.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        void Build()
        {
            // Clearing both children and columns keeps buttons, columns and indexes in step with
            // Children after any change.
            Buttons.Children.Clear();
            Buttons.ColumnDefinitions.Clear();
            foreach (var option in Children)
            {
                // Taken from the count before adding, so indexes run 0, 1, 2 in order, and each
                // click handler keeps its own index.
                var index = Buttons.Children.Count;
                var button = new Button { Text = option.Text, CornerRadius = 0, Padding = 0 };
                // Going through the bindable property runs OnSelected, which repaints and raises
                // the event.
                button.Clicked += (sender, e) => SelectedSegment = index;
                Buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Buttons.Children.Add(button, index, 0);
            }
            // Paints the new buttons, which are created with default colors.
            UpdateColors();
        }

        void OnSelected(int index)
        {
            // Colors are updated before the event is raised, so handlers already see the new look.
            UpdateColors();
            OnSegmentSelected?.Invoke(this, new SegmentSelectEventArgs { NewValue = index });
        }

        void UpdateColors()
        {
            foreach (var button in Buttons.Children.OfType<Button>())
            {
                // With three options and SelectedSegment 1 the middle button is selected; a value
                // outside 0 to count-1 leaves every button unselected.
                var selected = Grid.GetColumn(button) == SelectedSegment;
                button.FontSize = FontSize;
                // The selected button is filled with TintColor and shows SelectedTextColor; the
                // others are white with TintColor text, and all share a 1-unit TintColor border.
                button.BackgroundColor = selected ? TintColor : Color.White;
                button.TextColor = selected ? SelectedTextColor : TintColor;
                button.BorderColor = TintColor;
                button.BorderWidth = 1;
            }
        }
    }

    /// <summary>
    /// 切り替えボタンの一つ
    /// </summary>
    public class SegmentedControlOption : View
    {
        /// <summary>
        /// Build copies Text into a new Button only when the row is built, so changing Text later
        /// does not update the existing button.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControlOption), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
