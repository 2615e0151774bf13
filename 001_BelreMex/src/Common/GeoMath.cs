/*
 * Great-circle calculations on latitude and longitude in degrees, treating the earth as a sphere
 * of mean radius. It gives the haversine distance in metres, a short text for that distance and
 * the initial bearing from one point to another. The text overload with four coordinates simply
 * chains GetDistance into the text formatter.
 */
using System;
using System.Globalization;

namespace BelreMex.Common
{
    /// <summary>
    /// 緯度経度の計算 (大円距離)
    /// </summary>
    public static class GeoMath
    {
        /// <summary>地球の平均半径 (m)</summary>
        const double EarthRadius = 6371008.8;

        /// <summary>
        /// Converts degrees to radians, which the Math trigonometric functions expect.
        /// </summary>
        static double Rad(double degree) => degree * Math.PI / 180;

        /// <summary>
        /// 2点間の距離 (m)。ハーバーサインの公式
        /// </summary>
        public static double GetDistance(double lat1, double lon1, double lat2, double lon2)
        {
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2)
                + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            // Math.Min(1, …) clamps rounding that could push sqrt(a) just above 1 for nearly
            // opposite points and make Asin return NaN.
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        /// <summary>
        /// 距離の表示 (1km未満は "850m"、以上は "1.2km")
        /// </summary>
        public static string GetDistance4Text(double meters)
        {
            // The switch is at 999.5 so that metres never round up to "1000m". For example, 999.4
            // gives "999m" and 999.6 gives "1.0km".
            return meters < 999.5
                ? Math.Round(meters).ToString("0", CultureInfo.InvariantCulture) + "m"
                : (meters / 1000).ToString("0.0", CultureInfo.InvariantCulture) + "km";
        }

        public static string GetDistance4Text(double lat1, double lon1, double lat2, double lon2)
        {
            return GetDistance4Text(GetDistance(lat1, lon1, lat2, lon2));
        }

        /// <summary>
        /// 1点目から2点目への方位 (北から時計回りの度、0～360)
        /// </summary>
        public static double GetBearing(double lat1, double lon1, double lat2, double lon2)
        {
            var y = Math.Sin(Rad(lon2 - lon1)) * Math.Cos(Rad(lat2));
            var x = Math.Cos(Rad(lat1)) * Math.Sin(Rad(lat2)) - Math.Sin(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Cos(Rad(lon2 - lon1));
            // Atan2 returns -180 to 180; adding 360 and taking % 360 maps that onto 0 to 360. For
            // example, -90 becomes 270, which is due west.
            return (Math.Atan2(y, x) * 180 / Math.PI + 360) % 360;
        }
    }
}
