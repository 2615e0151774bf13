/*
 * Declares bindable check state and color on a plain View; IsChecked defaults to false and Color
 * to Color.Default.
 */
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// チェックボックス (タップで IsChecked が切り替わる)
    /// </summary>
    public class CustomCheckbox : View
    {
        /// <summary>
        /// Binds two-way by default, so a change made on the view side flows back to the bound
        /// source without stating the mode in XAML.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CustomCheckbox), Color.Default);

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
