/*
 * A BoxView with bindable corner radius, outline width, fill color and outline color, stored as
 * bindable values for drawing.
 */
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// 角丸の図形。Radius は幅の半分に対する百分率 (50 で円)
    /// </summary>
    public class ShapeView : BoxView
    {
        /// <summary>
        /// Radius and LineWidth both default to 0, so a shape with neither set has square corners
        /// and no outline.
        /// </summary>
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius), typeof(float), typeof(ShapeView), 0f);
        public static readonly BindableProperty LineWidthProperty = BindableProperty.Create(nameof(LineWidth), typeof(float), typeof(ShapeView), 0f);
        /// <summary>
        /// Fill and stroke both default to Color.Default until set.
        /// </summary>
        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(ShapeView), Color.Default);
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(ShapeView), Color.Default);

        public float Radius
        {
            get { return (float)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public float LineWidth
        {
            get { return (float)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }
    }
}
