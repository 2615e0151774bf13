/*
 * Adds a bindable ImageColor property to the Xamarin.Forms Image. It defaults to Color.Default and
 * binds two-way unless a binding says otherwise; nothing in this class applies the color to the
 * image.
 */
using Xamarin.Forms;

namespace BelreMex.Views {
    /// <summary>
    /// Extended Image
    /// </summary>
    public class CustomImage : Image {
       public Color ImageColor {
            get {
                return (Color)GetValue (ImageColorProperty);
            }
            set {
                SetValue (ImageColorProperty, value);
                // SetValue raises a change notification only when the value differs, so this extra
                // call notifies on every set.
                OnPropertyChanged("ImageColor");
            }
        }
        public static readonly BindableProperty ImageColorProperty =
            BindableProperty.Create(
                            propertyName: "ImageColor",
                            returnType: typeof(Color),
                            declaringType: typeof(CustomImage),
                            defaultValue: Color.Default,
                            defaultBindingMode: BindingMode.TwoWay);
    }
}
