// Stand-in for Platform, ColorExtensions, ViewExtensions and ResourceManager of Xamarin.Forms' Android platform.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform
    {
        static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        Platform() { }

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);

        // Compile-level: no renderers are registered on the headless platform, so every element gets the default one.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = new DefaultRenderer(context);
            renderer.SetElement(element);
            return renderer;
        }

        class DefaultRenderer : VisualElementRenderer<VisualElement>
        {
            public DefaultRenderer(Context context) : base(context) { }
        }
    }

    public static class ColorExtensions
    {
        // As Xamarin.Forms: (byte)(255 * component), saturated as .NET does, so Color.Default
        // (components -1) is transparent black.
        public static AColor ToAndroid(this Color self) => new AColor(ToByte(self.R), ToByte(self.G), ToByte(self.B), ToByte(self.A));

        static byte ToByte(double component) => (byte)Math.Clamp(byte.MaxValue * component, 0, byte.MaxValue);
    }

    public static class ViewExtensions
    {
        public static void RemoveFromParent(this AView view)
        {
            if (view?.Parent == null) return;
            ((ViewGroup)view.Parent).RemoveView(view);
        }
    }

    public static class ResourceManager
    {
        /// <summary>The drawable of that file name (extension dropped), or null when the app has none.</summary>
        public static Drawable GetDrawable(this Context context, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var id = context.Resources.GetIdentifier(System.IO.Path.GetFileNameWithoutExtension(name), "drawable", context.PackageName);
            return id == 0 ? null : new Drawable();
        }
    }
}
