// Stand-in for the geolocator plugin (Xam.Plugin.Geolocator, not served here): the device's location service as the device host sets it.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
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
        Task<Position> GetLastKnownLocationAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new Locator();

        /// <summary>The device's location service: on or off, and its fix (null: none). The device host sets them.</summary>
        public static bool Enabled { get; set; } = true;
        public static Position Fix { get; set; }

        class Locator : IGeolocator
        {
            public bool IsGeolocationAvailable => true;
            public bool IsGeolocationEnabled => Enabled;

            public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(Enabled ? Fix : null);

            // No fix within the timeout gives null here, never a throw.
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false) =>
                Task.FromResult(Enabled ? Fix : null);
        }
    }
}
