// Stand-in for the geolocator plugin (Dawn.Geolocator, not served here): the device's location from its DEVICE_LOCATION setting ("lat,lng").
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Dawn
{
}

namespace Dawn.Geolocator
{
    public class Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }

    public static class CrossLocator
    {
        public static IGeolocator Core { get; } = new Locator();

        class Locator : IGeolocator
        {
            public bool IsGeolocationAvailable => true;
            public bool IsGeolocationEnabled => true;

            // No fix (no or unreadable setting) gives null, never a throw.
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                var p = (Environment.GetEnvironmentVariable("DEVICE_LOCATION") ?? "").Split(',');
                return Task.FromResult(p.Length == 2 && double.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                    && double.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng) ? new Position(lat, lng) : null);
            }
        }
    }
}
