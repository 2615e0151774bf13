/*
 * Draws a ShapeView as a rounded rectangle with a fill and an outline, in place of BoxView's
 * normal drawing. Changes to Radius, LineWidth, FillColor or StrokeColor trigger a redraw.
 */
using Android.Content;
using Android.Graphics;
using BelreMex.Views;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ShapeView), typeof(BelreMex.Droid.Renderers.ShapeViewRenderer))]
namespace BelreMex.Droid.Renderers
{
    /// <summary>
    /// 
    /// ShapeViewのレンダラー
    /// 
    /// </summary>
    public class ShapeViewRenderer : BoxRenderer//BoxView のプラットフォーム実装には、Renderer クラスが予期しています
    {
        private bool IsInit;

        public ShapeViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement is ShapeView)
                IsInit = true;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Property names are matched as literal strings, so renaming one of these properties
            // on ShapeView stops it from triggering a redraw.
            if (e.PropertyName == "Radius" || e.PropertyName == "LineWidth" || e.PropertyName == "FillColor" || e.PropertyName == "StrokeColor")
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Does not call base.Draw, so only the shape below is drawn.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            var element = (ShapeView)Element;
            using (var paint = new Paint())
            {
                // The rectangle is inset by LineWidth on every side. For example, Width 100 with
                // LineWidth 2 spans x from 2 to 98.
                var rect = new RectF(element.LineWidth, element.LineWidth, Width - element.LineWidth, Height - element.LineWidth);

                // Radius is a percentage of half the width, and Width / 2 is integer division. For
                // example, Width 201 and Radius 50 give 100 × 1.0 = 100 pixels, which rounds the
                // short sides fully.
                var radius = Width / 2 * (element.Radius / 50f);//角丸の半径

                //描画色（塗りつぶし）
                paint.Color = element.FillColor.ToAndroid();
                // The fill is drawn with the paint's default fill style, before the stroke
                // settings below are applied.
                canvas.DrawRoundRect(rect, radius, radius, paint);

                //描画色（線）
                paint.SetStyle(Paint.Style.Stroke);
                paint.StrokeWidth = element.LineWidth;
                paint.Color = element.StrokeColor.ToAndroid();
                paint.AntiAlias = true;
                // The outline is drawn over the same rectangle, so its stroke is centred on the
                // fill's edge.
                canvas.DrawRoundRect(rect, radius, radius, paint);
            }

        }
    }
}
