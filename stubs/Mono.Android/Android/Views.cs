// Stand-in for Android.Views of Mono.Android: views keep their state and children; nothing reaches a screen but the window's brightness.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        IOnTouchListener touchListener;
        IOnClickListener clickListener;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public float Alpha { get; set; } = 1f;
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int MeasuredHeight { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewStates Visibility { get; set; }
        public IViewParent Parent { get; internal set; }
        public Java.Lang.Object Tag { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public Android.Animation.StateListAnimator StateListAnimator { get; set; }

        public event EventHandler Click;

        public virtual void SetOnTouchListener(IOnTouchListener l) => touchListener = l;
        public void SetOnClickListener(IOnClickListener l) => clickListener = l;
        public void SetBackgroundColor(Color color) { }
        public void SetForegroundGravity(GravityFlags gravity) { }

        /// <summary>A tap: Click and the click listener, as Android's PerformClick.</summary>
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            clickListener?.OnClick(this);
            // Both the Click handlers and the listener from SetOnClickListener run here; in
            // Mono.Android they share one listener slot, so setting either one replaces the other.
            return Click != null || clickListener != null;
        }

        public T FindViewById<T>(int id) where T : View => null; // no view has an id here
        public void Invalidate() { }

        /// <summary>
        /// Only the height's size bits are kept, whatever the mode, and no OnMeasure runs; Android
        /// calls OnMeasure, which sets both the measured width and height.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => MeasuredHeight = heightMeasureSpec & 0x3FFFFFFF;

        public void Layout(int l, int t, int r, int b)
        {
            // This counts as changed only when the size differs; Android also counts a move of any
            // edge as a change.
            bool changed = r - l != Width || b - t != Height;
            int oldWidth = Width, oldHeight = Height;
            Width = r - l;
            Height = b - t;
            if (changed) OnSizeChanged(Width, Height, oldWidth, oldHeight);
            OnLayout(changed, l, t, r, b);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool DispatchTouchEvent(MotionEvent e) => touchListener?.OnTouch(this, e) == true || OnTouchEvent(e);
        /// <summary>
        /// Only OnDraw runs; Android's Draw also paints the background and, in a ViewGroup, the
        /// children.
        /// </summary>
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
        }
    }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child)
        {
            // Android throws Java.Lang.IllegalStateException with this message; here it is an
            // InvalidOperationException.
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view)) view.Parent = null;
        }

        /// <summary>
        /// Nothing calls this here, since ViewGroup keeps View's DispatchTouchEvent and passes no
        /// touch to its children, unlike Android's ViewGroup.
        /// </summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) => Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);

        public class LayoutParams : Java.Lang.Object
        {
            public const int WrapContent = -2;

            public int Width, Height;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;

            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent() { }

        public MotionEventActions Action { get; private set; }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }
    public enum MeasureSpecMode { Exactly = 1073741824, AtMost = int.MinValue }
    public enum ViewStates { Visible = 0, Gone = 8 }

    [Flags]
    public enum GravityFlags { Center = 17 }

    public class TextureView : View
    {
        public TextureView(Context context) : base(context) { }

        public ISurfaceTextureListener SurfaceTextureListener { get; set; }
        public SurfaceTexture SurfaceTexture => null; // no surface on this device

        public interface ISurfaceTextureListener
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }

    public class Surface : Java.Lang.Object
    {
        public Surface(SurfaceTexture surfaceTexture) { }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        internal Display() { }

        public void GetMetrics(DisplayMetrics outMetrics) => DisplayMetrics.Fill(outMetrics);
    }

    /// <summary>An activity's window; applying attributes with a screen brightness shows it as a device effect.</summary>
    public class Window : Java.Lang.Object
    {
        WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        public WindowManagerLayoutParams Attributes
        {
            get => attributes;
            set
            {
                attributes = value;
                Runtime.DeviceEffects.Report("brightness: " + (value.ScreenBrightness < 0 ? "system setting"
                    : value.ScreenBrightness.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)));
            }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public const float BrightnessOverrideNone = -1f;

        public WindowManagerLayoutParams() : base(-1, -1) { }

        public float ScreenBrightness { get; set; } = BrightnessOverrideNone;
    }

    class DeviceWindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}
