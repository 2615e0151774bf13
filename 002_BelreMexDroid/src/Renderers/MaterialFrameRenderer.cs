/*
 * Applies a MaterialFrame's Elevation to its Android frame view, both when the element is attached
 * and each time its Elevation property changes.
 */
using Android.Views;
using AndroidX.Core.View;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Frame = Xamarin.Forms.Frame;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BelreMex.Views.MaterialFrame), typeof(BelreMex.Droid.Renderers.MaterialFrameRenderer))]
namespace BelreMex.Droid.Renderers;

public class MaterialFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
{
    public MaterialFrameRenderer(Android.Content.Context context) : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
    {
        base.OnElementChanged(e);

        if (e.NewElement == null)
            return;

        UpdateElevation();
    }

    private void UpdateElevation()
    {
        var frame = (BelreMex.Views.MaterialFrame)Element;
        // An empty StateListAnimator replaces any state-driven animator, which could otherwise
        // animate elevation and override the values set below.
        base.Control.StateListAnimator = new Android.Animation.StateListAnimator();
        ViewCompat.SetElevation(this, frame.Elevation);
        ViewCompat.SetElevation(base.Control, frame.Elevation);
    }

    protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);
        // The string must match the bindable property's name; if the property is renamed, live
        // updates stop.
        if (e.PropertyName == "Elevation")
            UpdateElevation();
    }
}
