/*
 * Extends ListView with two bindable properties, IsScroll (default false) and BorderMargin
 * (default zero on all sides), both two-way by default; this class only stores them.
 */
using Xamarin.Forms;
namespace BelreMex.Views {
    /// <summary>
    /// Extended ListView
    /// </summary>
    public class CustomListView : ListView {
        public bool IsScroll{
            get
            {
                    // The cast cannot fail on null because the property is registered as bool with
                    // a default of false.
                    return(bool)GetValue (IsScrollProperty);
            }
            set{
                SetValue (IsScrollProperty, value);
            }
        }
        public static readonly BindableProperty IsScrollProperty =
            BindableProperty.Create(
                            propertyName: "IsScroll",
                            returnType: typeof(bool),
                            declaringType: typeof(CustomListView),
                            defaultValue: false,
                            defaultBindingMode: BindingMode.TwoWay);

        public Thickness BorderMargin {
            get { return (Thickness)GetValue (BorderMarginProperty); }
            set { SetValue (BorderMarginProperty, value); }
        }
        /// <summary>
        /// default(Thickness) gives 0 for Left, Top, Right and Bottom, so an unset margin adds no
        /// space.
        /// </summary>
        public static readonly BindableProperty BorderMarginProperty = 
            BindableProperty.Create(
                propertyName: "BorderMargin", 
                returnType: typeof(Thickness), 
                declaringType: typeof(CustomListView), 
                defaultValue: default(Thickness),
                defaultBindingMode: BindingMode.TwoWay);
    }
}
