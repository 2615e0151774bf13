// Stand-in for Xamarin.Forms.GoogleMaps' Map: a managed map model whose camera works on the Web Mercator plane of its laid-out size.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        CameraUpdate pending;
        double maxZoom = 21;

        public Map()
        {
            TileLayers.CollectionChanged += (sender, e) => LoadTiles();
        }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public IList<Polygon> Polygons { get; } = new ObservableCollection<Polygon>();
        public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();
        public ObservableCollection<TileLayer> TileLayers { get; } = new ObservableCollection<TileLayer>();

        public MapType MapType { get; set; }
        public MapStyle MapStyle { get; set; }
        public CameraUpdate InitialCameraUpdate { get; set; }
        public Thickness Padding { get; set; }
        public bool IsShowingUser { get; set; }
        public bool MyLocationEnabled { get; set; }
        public bool IsIndoorEnabled { get; set; } = true;
        public Pin SelectedPin { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public double MinZoom { get; set; } = 2;

        public double MaxZoom
        {
            get => maxZoom;
            set
            {
                maxZoom = value;
                if (CameraPosition?.Zoom > value) MoveCamera(CameraUpdateFactory.NewCameraPosition(CameraPosition));
            }
        }

        /// <summary>Both are set when the camera comes to rest; null until the map has been laid out.</summary>
        public CameraPosition CameraPosition { get; private set; }
        public MapRegion Region { get; private set; }

        public event EventHandler<CameraIdledEventArgs> CameraIdled;
        public event EventHandler<PinClickedEventArgs> PinClicked;

        public void MoveCamera(CameraUpdate cameraUpdate)
        {
            pending = cameraUpdate;
            Report();
        }

        /// <summary>A touch on the pin: the info window opens unless a handler marks it handled.</summary>
        public void SendPinClicked(Pin pin)
        {
            var e = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, e);
            if (!e.Handled) SelectedPin = pin;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Report();
        }

        // World pixels at zoom 0 (256 wide) of a longitude and a latitude, and back.
        static double X(double lng) => (lng + 180) / 360 * 256;
        static double Y(double lat)
        {
            var r = lat * Math.PI / 180;
            return (1 - Math.Log(Math.Tan(r) + 1 / Math.Cos(r)) / Math.PI) / 2 * 256;
        }
        static double Lng(double x) => x / 256 * 360 - 180;
        static double Lat(double y) => Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / 256))) * 180 / Math.PI;

        // Moves the camera once the native map exists and has a size, then reports it at rest.
        void Report()
        {
            if (!FormsGoogleMaps.IsInitialized || Width <= 0 || Height <= 0) return;
            var update = pending ?? (CameraPosition == null ? InitialCameraUpdate : null);
            pending = null;
            var camera = update?.Camera ?? (update?.Bounds != null ? Fit(update.Bounds, update.Padding) : CameraPosition)
                ?? new CameraPosition(new Position(0, 0), MinZoom);
            camera = new CameraPosition(camera.Target, Math.Min(Math.Max(camera.Zoom, MinZoom), MaxZoom));
            double scale = Math.Pow(2, camera.Zoom), cx = X(camera.Target.Longitude), cy = Y(camera.Target.Latitude);
            double w = Width / 2 / scale, h = Height / 2 / scale;
            CameraPosition = camera;
            Region = new MapRegion(new Position(Lat(cy + h), Lng(cx - w)), new Position(Lat(cy + h), Lng(cx + w)),
                new Position(Lat(cy - h), Lng(cx - w)), new Position(Lat(cy - h), Lng(cx + w)));
            Device.BeginInvokeOnMainThread(() =>
            {
                if (CameraPosition != camera) return;
                CameraIdled?.Invoke(this, new CameraIdledEventArgs(camera));
                LoadTiles();
            });
        }

        CameraPosition Fit(Bounds bounds, int padding)
        {
            double x1 = X(bounds.SouthWest.Longitude), x2 = X(bounds.NorthEast.Longitude);
            double y1 = Y(bounds.NorthEast.Latitude), y2 = Y(bounds.SouthWest.Latitude);
            double w = Math.Max(1, Width - 2 * padding), h = Math.Max(1, Height - 2 * padding);
            var zoom = Math.Min(Math.Log(w / Math.Max(x2 - x1, 1e-9), 2), Math.Log(h / Math.Max(y2 - y1, 1e-9), 2));
            return new CameraPosition(new Position(Lat((y1 + y2) / 2), Lng((x1 + x2) / 2)), zoom);
        }

        // As the native map does: asks every tile layer, on a worker thread, for the tiles in view.
        void LoadTiles()
        {
            var region = Region;
            if (region == null) return;
            int z = (int)Math.Floor(CameraPosition.Zoom), n = 1 << z;
            int x1 = (int)(X(region.FarLeft.Longitude) / 256 * n), x2 = (int)(X(region.FarRight.Longitude) / 256 * n);
            int y1 = (int)(Y(region.FarLeft.Latitude) / 256 * n), y2 = (int)(Y(region.NearLeft.Latitude) / 256 * n);
            foreach (var layer in TileLayers.ToList())
            {
                Task.Run(() =>
                {
                    int requested = 0, loaded = 0;
                    try
                    {
                        // At most six columns and six rows of tiles are asked for per layer,
                        // starting from the top-left tile in view, while Google Maps itself
                        // requests every visible tile. Columns wrap around the antimeridian
                        // through ((x % n) + n) % n, so x = -1 at zoom 2 (n = 4) becomes 3.
                        for (int x = x1; x <= x2 && x <= x1 + 5; x++)
                            for (int y = Math.Max(0, y1); y <= Math.Min(y2, n - 1) && y <= y1 + 5; y++, requested++)
                                if (layer.Tile(((x % n) + n) % n, y, z) != null) loaded++;
                    }
                    catch (Exception e)
                    {
                        // An exception in a tile provider ends the app, as on the device.
                        Device.BeginInvokeOnMainThread(() => throw new InvalidOperationException("tile provider failed", e));
                        return;
                    }
                    Device.BeginInvokeOnMainThread(() => { layer.Requested = requested; layer.Loaded = loaded; });
                });
            }
        }
    }
}
