// Stand-in for the renderer bases of Xamarin.Forms' Android platform; compile-level (never created headless; tests may call SetElement).
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using AView = Android.Views.View;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        AView View { get; }
        void UpdateLayout();
    }

    public class FormsViewGroup : ViewGroup
    {
        public FormsViewGroup(Context context) : base(context) { }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        /// <summary>
        /// No code in this stub reads AutoPackage, so it changes nothing; in Xamarin.Forms, true
        /// makes the renderer create and add renderers for the element's children.
        /// </summary>
        protected bool AutoPackage { get; set; } = true;

        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;

        /// <summary>
        /// An empty body in this stub, so no native layout happens; in Xamarin.Forms this lays the
        /// view out through the renderer's tracker.
        /// </summary>
        public void UpdateLayout() { }

        /// <summary>Attaches the renderer to the element: OnElementChanged, then OnElementPropertyChanged for its changes.</summary>
        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= ElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += ElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            if (control == null) return;
            control.RemoveFromParent();
            AddView(control);
        }

        // The platform renderers make their native control when they get their first element.
        internal void EnsureControl(ElementChangedEventArgs<TView> e, Func<TNativeView> create)
        {
            if (e.NewElement != null && Control == null) SetNativeControl(create());
        }
    }

    public abstract class ViewRenderer : ViewRenderer<View, AView>
    {
        protected ViewRenderer(Context context) : base(context) { }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e) => EnsureControl(e, () => new FormsEditText(Context));
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e) => EnsureControl(e, () => new FormsEditText(Context));
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e) => EnsureControl(e, () => new TextView(Context));
    }

    public class ImageRenderer : ViewRenderer<Image, ImageView>
    {
        public ImageRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e) => EnsureControl(e, () => new ImageView(Context));
    }

    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e) => EnsureControl(e, () => new AWebView(Context));
    }

    public class BoxRenderer : VisualElementRenderer<BoxView>
    {
        public BoxRenderer(Context context) : base(context) { }
    }
}
