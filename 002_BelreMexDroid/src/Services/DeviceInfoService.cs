/*
 * Collects device and app facts into one DeviceInfo. These are the OS release, manufacturer and
 * model, and the app version name and build number. They also include display density with a
 * matching drawable folder name, and window size in density-independent units. The rest are the
 * user agent of a newly created WebView, the calling thread's culture, and whether a compass and
 * an accelerometer are present. Each call reads everything afresh.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Webkit;
using BelreMex.Configs;
using BelreMex.Droid.Services;
using BelreMex.Services;
using System.Threading;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.DeviceInfoService))]

namespace BelreMex.Droid.Services;

public class DeviceInfoService : IDeviceInfo
{
    public DeviceInfo Get()
    {
        var devicePlatform = 2;
        // Taken from the calling thread, so the result depends on which thread calls Get.
        var ci = Thread.CurrentThread.CurrentCulture;

        // OS情報
        var deviceOS = $"Android{Build.VERSION.Release}";
        // 機種情報
        var deviceModel = $"{Build.Manufacturer} {Build.Model}";
        var context = Application.Context;
        // バージョン情報
        var version = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        // ビルド番号情報
        var appBuildNo = "";
        // LongVersionCode exists from API 28 (P); older versions use VersionCode.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
        {
            appBuildNo = context.PackageManager.GetPackageInfo(context.PackageName, 0).LongVersionCode.ToString();
        }
        else
        {
            appBuildNo = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();
        }

        var metrics = context.ApplicationContext?.Resources?.DisplayMetrics;
        // Density is the scale from dp to pixels; the window size below divides pixels by it, so
        // 2400 pixels at density 3.0 gives 800.
        var density = metrics.Density;

        var drawableType = "";
        // The thresholds pick the bucket: density 2.75 gives drawable-xxhdpi, 1.33 gives
        // drawable-mdpi, and anything under 1 gives drawable-ldpi.
        if (density >= 3.5) drawableType = "drawable-xxxhdpi";
        else if (density >= 2.5) drawableType = "drawable-xxhdpi";
        else if (density >= 2) drawableType = "drawable-xhdpi";
        else if (density >= 1.5) drawableType = "drawable-hdpi";
        else if (density >= 1) drawableType = "drawable-mdpi";
        else drawableType = "drawable-ldpi";

        // 高さ取得
        var windowheight = metrics.HeightPixels / density;
        // 幅取得
        var windowwidth = metrics.WidthPixels / density;

        // UserAgent情報
        var userAgent = new WebView(Application.Context).Settings.UserAgentString;

        // コンパス搭載
        var isCompssSensor = context.PackageManager.HasSystemFeature(PackageManager.FeatureSensorCompass);
        // 加速度センサー搭載
        var isAccelerationSensor =
            context.PackageManager.HasSystemFeature(PackageManager.FeatureSensorAccelerometer);

        return new DeviceInfo(devicePlatform, deviceOS, deviceModel, version, appBuildNo,
            userAgent, density, drawableType, windowwidth, windowheight, ci, isCompssSensor,
            isAccelerationSensor, false);
    }
}
