/*
 * Declares bindable settings for a dotted line, its color (gray by default) and its dot length (an
 * int, 1 by default).
 */
using Xamarin.Forms;

namespace BelreMex.Views
{
    /// <summary>
    /// 点線。Dot は点の長さ
    /// </summary>
    public class LineView : View
    {
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(LineView), Color.Gray);
        public static readonly BindableProperty DotProperty = BindableProperty.Create(nameof(Dot), typeof(int), typeof(LineView), 1);

        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        public int Dot
        {
            get { return (int)GetValue(DotProperty); }
            set { SetValue(DotProperty, value); }
        }
    }
}
