/*
 * An immutable snapshot of device and app facts, built by the platform's IDeviceInfo service and
 * kept in App.MyDevice. Every value arrives through the constructor and has a getter only.
 */
using System.Globalization;

namespace BelreMex.Configs
{
    /// <summary>
    /// 端末情報
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Each argument is stored in the property of the same name, without validation.
        /// </summary>
        public DeviceInfo(int platform, string os, string model, string appVersion, string appBuild, string userAgent,
                          float density, string densityString, float width, float height, CultureInfo culture,
                          bool hasCompass, bool hasAccelerometer, bool isTablet)
        {
            Platform = platform;
            OS = os;
            Model = model;
            AppVersion = appVersion;
            AppBuild = appBuild;
            UserAgent = userAgent;
            Density = density;
            DensityString = densityString;
            Width = width;
            Height = height;
            Culture = culture;
            HasCompass = hasCompass;
            HasAccelerometer = hasAccelerometer;
            IsTablet = isTablet;
        }

        /// <summary>プラットフォーム (2: Android)</summary>
        public int Platform { get; }
        public string OS { get; }
        public string Model { get; }
        public string AppVersion { get; }
        public string AppBuild { get; }
        /// <summary>
        /// When this is non-empty, WebRequest sends it as the User-Agent header on every request.
        /// </summary>
        public string UserAgent { get; }
        public float Density { get; }
        /// <summary>画像の種類 (drawable-xxhdpi など)</summary>
        public string DensityString { get; }
        /// <summary>画面の幅 (dp)</summary>
        public float Width { get; }
        /// <summary>画面の高さ (dp)</summary>
        public float Height { get; }
        /// <summary>
        /// The culture value passed in by the platform service.
        /// </summary>
        public CultureInfo Culture { get; }
        public bool HasCompass { get; }
        public bool HasAccelerometer { get; }
        public bool IsTablet { get; }
    }
}
