/*
 * Defines a view whose bindable Camera property selects the rear or front camera, defaulting to
 * rear with one-way binding; the class holds no other logic.
 */
using Xamarin.Forms;

namespace BelreMex.Views
{
    public class CameraPreview : View
    {
        public enum CameraOptions { Rear, Front }

        public static readonly BindableProperty CameraProperty = BindableProperty.Create(propertyName: "Camera", returnType: typeof(CameraOptions), declaringType: typeof(CameraPreview), defaultValue: CameraOptions.Rear, defaultBindingMode: BindingMode.OneWay);

        public CameraOptions Camera
        {
            get { return (CameraOptions)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }
    }
}
