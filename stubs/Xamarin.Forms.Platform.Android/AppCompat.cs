// Stand-in for NavigationPageRenderer and FrameRenderer (a CardView) of Xamarin.Forms.Platform.Android.AppCompat; compile-level.
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.CardView.Widget;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(Context context) : base(context) { }

        /// <summary>
        /// Push and pop-to-root finish at once with true and change no native view, where the
        /// library's renderer swaps Android fragments with a transition.
        /// </summary>
        protected virtual Task<bool> OnPushAsync(Page page, bool animated) => Task.FromResult(true);
        protected virtual Task<bool> OnPopToRootAsync(Page page, bool animated) => Task.FromResult(true);
    }

    public class FrameRenderer : CardView, IVisualElementRenderer
    {
        public FrameRenderer(Context context) : base(context) { }

        protected CardView Control => this;
        protected Frame Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;

        public void UpdateLayout() { }

        public void SetElement(Frame element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= ElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += ElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<Frame>(old, element));
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        protected virtual void OnElementChanged(ElementChangedEventArgs<Frame> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }
}
