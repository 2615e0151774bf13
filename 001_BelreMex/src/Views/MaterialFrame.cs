/*
 * A Frame with one extra bindable value, Elevation, a float that defaults to 0 and sets how deep
 * its shadow is meant to look.
 */
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// 影 (Elevation) の付いた Frame
    /// </summary>
    public class MaterialFrame : Frame
    {
        public static readonly BindableProperty ElevationProperty = BindableProperty.Create(nameof(Elevation), typeof(float), typeof(MaterialFrame), 0f);

        public float Elevation
        {
            get { return (float)GetValue(ElevationProperty); }
            set { SetValue(ElevationProperty, value); }
        }
    }
}
