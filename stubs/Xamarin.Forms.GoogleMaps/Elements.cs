// Stand-in for Xamarin.Forms.GoogleMaps (the fork the app calls; not served here): the map's values and elements.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin
{
    public static class FormsGoogleMaps
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Sets up the native map; until then maps stay blank and report no camera.</summary>
        public static void Init(object activity, object bundle) => IsInitialized = true;
    }
}

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => $"{Latitude:0.00000},{Longitude:0.00000}";
    }

    public sealed class Bounds
    {
        public Bounds(Position southWest, Position northEast) { SouthWest = southWest; NorthEast = northEast; }

        public Position SouthWest { get; }
        public Position NorthEast { get; }
    }

    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom) { Target = target; Zoom = zoom; }

        public Position Target { get; }
        public double Zoom { get; }
    }

    /// <summary>A move: to a camera position, or to fit bounds with padding.</summary>
    public sealed class CameraUpdate
    {
        internal CameraPosition Camera;
        internal Bounds Bounds;
        internal int Padding;
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate { Camera = cameraPosition };
        public static CameraUpdate NewPositionZoom(Position position, double zoom) => NewCameraPosition(new CameraPosition(position, zoom));
        public static CameraUpdate NewBounds(Bounds bounds, int padding) => new CameraUpdate { Bounds = bounds, Padding = padding };
    }

    public sealed class MapRegion
    {
        public MapRegion(Position nearLeft, Position nearRight, Position farLeft, Position farRight)
        {
            NearLeft = nearLeft; NearRight = nearRight; FarLeft = farLeft; FarRight = farRight;
        }

        public Position NearLeft { get; }
        public Position NearRight { get; }
        public Position FarLeft { get; }
        public Position FarRight { get; }
    }

    public enum MapType { Street, Satellite, Hybrid, Terrain, None }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public sealed class MapStyle
    {
        MapStyle(string json) { JsonStyle = json; }

        public string JsonStyle { get; }

        public static MapStyle FromJson(string json) => new MapStyle(json);
    }

    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string path) { Path = path; }

        public string Path { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromPath(string absolutePath) => new BitmapDescriptor(absolutePath);
    }

    public sealed class UiSettings
    {
        public bool CompassEnabled { get; set; }
        public bool MyLocationButtonEnabled { get; set; }
        public bool RotateGesturesEnabled { get; set; } = true;
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public Point Anchor { get; set; } = new Point(0.5, 1);
        public int ZIndex { get; set; }
        public object Tag { get; set; }
        public bool IsVisible { get; set; } = true;
        public string Group { get; set; }
        public bool IsToggled { get; set; }
    }

    public class Polygon
    {
        public IList<Position> Positions { get; } = new List<Position>();
        public Color FillColor { get; set; } = Color.Blue;
        public Color StrokeColor { get; set; } = Color.Blue;
        public float StrokeWidth { get; set; } = 1;
        public bool IsClickable { get; set; }
        public int ZIndex { get; set; }
        public object Tag { get; set; }
        public string Group { get; set; }
        public bool IsToggled { get; set; }
        public string Key { get; set; }
        public Position Center { get; set; }

        public event EventHandler Clicked;

        /// <summary>A touch on the polygon: clickable ones report it.</summary>
        public void SendTap()
        {
            if (IsClickable) Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Polyline
    {
        public IList<Position> Positions { get; } = new List<Position>();
        public Color StrokeColor { get; set; } = Color.Blue;
        public float StrokeWidth { get; set; } = 1;
        public int ZIndex { get; set; }
        public bool IsClickable { get; set; }
        public object Tag { get; set; }
    }

    public class TileLayer
    {
        TileLayer(Func<int, int, int, byte[]> tile, int tileSize) { Tile = tile; TileSize = tileSize; }

        internal Func<int, int, int, byte[]> Tile { get; }
        public int TileSize { get; }
        public object Tag { get; set; }
        public int ZIndex { get; set; }
        public float Transparency { get; set; }

        /// <summary>The tiles the map last asked for (x, y, zoom) and how many of them came as images.</summary>
        public int Requested { get; internal set; }
        /// <summary>
        /// Requested and Loaded have no counterpart on the library's TileLayer. Map.LoadTiles sets
        /// them on the main thread after each pass, counting the tiles it asked for and those that
        /// returned bytes.
        /// </summary>
        public int Loaded { get; internal set; }

        /// <summary>The map calls the function for XYZ tiles on a worker thread; null is no tile there.</summary>
        public static TileLayer FromSyncImage(Func<int, int, int, byte[]> image, int tileSize = 256) => new TileLayer(image, tileSize);
    }

    public sealed class CameraIdledEventArgs : EventArgs
    {
        internal CameraIdledEventArgs(CameraPosition position) { Position = position; }

        public CameraPosition Position { get; }
    }

    public sealed class PinClickedEventArgs : EventArgs
    {
        internal PinClickedEventArgs(Pin pin) { Pin = pin; }

        public Pin Pin { get; }
        public bool Handled { get; set; }
    }
}
