/*
 * Configures a Google Maps control for the app and draws a boundary overlay on it. The constructor
 * fixes the zoom range, turns off rotation and indoor maps, and turns on the user-location
 * features only when geolocation is both enabled and available. It then points the camera at
 * bounds from Constants, applies a style from an embedded JSON resource, and adds boundary
 * polylines read from an embedded GeoJSON resource. Those polylines carry a shared tag, which is
 * how ChangeAreaColor finds them later to recolour them, while the MapPinMove overloads re-centre
 * the camera.
 */
using Plugin.Geolocator;
using BelreMex.Common;
using BelreMex.Items;
using System;
using System.Linq;
using Xamarin.Forms.GoogleMaps;

namespace BelreMex.Pages.Maps
{
    /// <summary>
    /// 地図ビュー共通
    /// </summary>
    public class BaseMapView : Map
    {
        /// <summary>
        /// Tag placed on every boundary polyline so that ChangeAreaColor can tell them apart from
        /// any other polylines on the map.
        /// </summary>
        private const string AREA_TAG_NAME = "AREA";

        /// <summary>
        /// マップスタイル用Json
        /// </summary>
        public string MapStyleJson { get; set; }

        /// <summary>
        /// 指定ゾーン表示
        /// </summary>
        public static GeometryArea.Feature[] AreaGeometries { get; private set; }

        public BaseMapView()
        {
            //ズーム表示上限、下限
            MinZoom = 0;
            MaxZoom = 23;

            // コンパス
            UiSettings.CompassEnabled = true;

            // 現在位置ボタン
            var useMyLocation = CrossGeolocator.Current.IsGeolocationEnabled && CrossGeolocator.Current.IsGeolocationAvailable;
            // All three location settings share one flag, so the my-location button is hidden
            // whenever a position could not be obtained anyway.
            IsShowingUser = useMyLocation;
            MyLocationEnabled = useMyLocation;
            UiSettings.MyLocationButtonEnabled = useMyLocation;

            //回転ジェスチャーを無効
            UiSettings.RotateGesturesEnabled = false;

            //屋内マップを無効
            IsIndoorEnabled = false;

            // 対象地域全域が見れる地点にカメラを向ける
            InitialCameraUpdate = CameraUpdateFactory.NewBounds(new Bounds(new Position(Constants.LLY, Constants.LLX), new Position(Constants.URY, Constants.URX)), Constants.Zoom);

            //リソースからマップのスタイルを取得
            MapStyle = MapStyle.FromJson(Functions.GetResourceFile("BelreMex.Resources.MapStyleLight.json"));

            // エリア表示
            DrawCityArea();
        }

        /// <summary>
        /// タイル表示／非表示の色を切り替え
        /// </summary>
        public void ChangeAreaColor()
        {
            // White shows up against satellite imagery, and slate grey against the light styled
            // map.
            var color = (MapType == MapType.Satellite) ? "#FFFFFF" : "#566573";
            var lines = Polylines.Where(x => x.Tag.ToString().Equals(AREA_TAG_NAME));
            foreach (var item in lines)
            {
                item.StrokeColor = Xamarin.Forms.Color.FromHex(color);
            }
        }

        /// <summary>
        /// ピンをセンターに持ってくる
        /// </summary>
        /// <param name="pin"></param>
        /// <param name="zoomLevel"></param>
        public void MapPinMove(Pin pin, int zoomLevel = 15)
        {
            // A null pin is ignored and the camera stays where it is.
            if (pin != null)
            {
                MapPinMove(pin.Position.Latitude, pin.Position.Longitude, zoomLevel);
            }
        }

        public void MapPinMove(double latitude, double longitude, int zoomLevel)
        {
            // MoveCamera jumps straight to the target without animating.
            MoveCamera(CameraUpdateFactory.NewPositionZoom(new Position(latitude, longitude), zoomLevel));
        }

        /// <summary>
        /// 市域の線を引く
        /// </summary>
        private void DrawCityArea()
        {
            // If the resource fails to deserialize, no boundary is drawn and the map still works.
            if (Functions.DeserializeObject(Functions.GetResourceFile("BelreMex.Resources.CityLine.geojson"), out GeometryLine cityGeometory))
            {
                foreach (var feature in cityGeometory.Features)
                {
                    var lineEntity = new Polyline()
                    {
                        IsClickable = false,
                        StrokeColor = Xamarin.Forms.Color.FromHex("#2E86C1"),
                        StrokeWidth = 1.5f,
                        ZIndex = 100,
                        Tag = AREA_TAG_NAME,
                    };

                    // For example, the pair [10.5, 20.25] becomes Position(20.25, 10.5).
                    foreach (var point in feature.Geometry.Coordinates)
                    {
                        // 経度が先なので注意
                        lineEntity.Positions.Add(new Position(point[1], point[0]));
                    }

                    // Features with two or fewer points are skipped, so a two-point segment is
                    // dropped as well.
                    if (lineEntity.Positions.Count > 2)
                    {
                        Polylines.Add(lineEntity);
                    }
                }
            }
        }
    }
}
