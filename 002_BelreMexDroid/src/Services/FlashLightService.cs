/*
 * Controls the camera torch and the current activity's window brightness. Every torch call goes
 * through SetTorchMode, which finds the first camera that reports a flash unit and switches its
 * torch. IsTorchOn remembers the last state set so that TorchToggle can invert it. Brightness is
 * read from and written to the window's layout attributes.
 */
using System.Linq;
using Android.Content;
using Android.Hardware.Camera2;
using BelreMex.Services;
using Plugin.CurrentActivity;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.FlashLightService))]

namespace BelreMex.Droid.Services;

/// <summary>
/// The camera's torch (Camera2 torch mode) and the screen brightness of the current activity's
/// window. A device without a flash unit keeps its torch off.
/// </summary>
public class FlashLightService : IFlashLight
{
    /// <summary>
    /// This holds only what this service last set. It stays false when no camera has a flash, and
    /// nothing updates it when the torch is changed elsewhere.
    /// </summary>
    bool IsTorchOn;

    public float GetBrightness()
    {
        return CrossCurrentActivity.Current.Activity.Window.Attributes.ScreenBrightness;
    }

    public void SetBrightness(float brightness)
    {
        var window = CrossCurrentActivity.Current.Activity.Window;
        var attributes = window.Attributes;
        attributes.ScreenBrightness = brightness;
        window.Attributes = attributes;
    }

    public void SetMaxBrightness()
    {
        SetBrightness(1f);
    }

    public void TorchModeOn()
    {
        SetTorchMode(true);
    }

    public void TorchModeOff()
    {
        SetTorchMode(false);
    }

    public void TorchToggle()
    {
        SetTorchMode(!IsTorchOn);
    }

    void SetTorchMode(bool enabled)
    {
        var manager = (CameraManager)Application.Context.GetSystemService(Context.CameraService);
        var cameraId = manager.GetCameraIdList()
            .FirstOrDefault(id => (bool)manager.GetCameraCharacteristics(id).Get(CameraCharacteristics.FlashInfoAvailable));
        if (cameraId == null) return;
        manager.SetTorchMode(cameraId, enabled);
        IsTorchOn = enabled;
    }
}
