/*
 * Turns GeoJSON polygon features into clickable Google Maps polygons and removes a layer's pins
 * and polygons from a map. Builder only fills the caller's queue; adding the polygons to the map
 * is left to the caller. RemoveMapElements takes off only the queued elements that are actually on
 * the map and leaves the queues unchanged, so the same layer objects can be shown again later.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using BelreMex.Pages.Maps;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace BelreMex.Common
{
    /// <summary>
    /// 地図要素の作成と削除
    /// </summary>
    public static class MapUtility
    {
        /// <summary>
        /// GeoJSON の各ポリゴンをタップできる地図ポリゴンにして追加する (Tag は Feature、表示はオン)
        /// </summary>
        /// <param name="clicked">タップ</param>
        /// <param name="longClicked">長押し (地図ポリゴンには無いので使わない)</param>
        public static void Builder(ConcurrentQueue<Polygon> target, GeometryArea.Feature[] features, EventHandler clicked, EventHandler longClicked)
        {
            // The loop index becomes the polygon's Key, so a polygon can be matched back to its
            // position in features.
            for (int i = 0; i < features.Length; i++)
            {
                var polygon = new Polygon
                {
                    IsClickable = true,
                    FillColor = Color.FromHex("#40E67E22"),
                    StrokeColor = Color.FromHex("#E67E22"),
                    StrokeWidth = 2f,
                    Tag = features[i],
                    Key = i.ToString(),
                    Group = "",
                    IsToggled = true,
                };
                // 経度が先
                foreach (var point in features[i].Geometry.Coordinates[0])
                {
                    // GeoJSON stores longitude first, while Position takes latitude first, so the
                    // two values are swapped.
                    polygon.Positions.Add(new Position(point[1], point[0]));
                }
                // 閉じた最後の点を除いた頂点の平均を中心とする
                var vertices = polygon.Positions.Take(Math.Max(1, polygon.Positions.Count - 1)).ToList();
                polygon.Center = new Position(vertices.Average(p => p.Latitude), vertices.Average(p => p.Longitude));
                // Only the tap handler is attached; longClicked is never wired.
                polygon.Clicked += clicked;
                target.Enqueue(polygon);
            }
        }

        /// <summary>
        /// レイヤーのピンとポリゴンを地図から外す
        /// </summary>
        public static void RemoveMapElements(BaseMapView map, ConcurrentQueue<Pin> pins, ConcurrentQueue<Polygon> polygons)
        {
            // ToList completes the filtered query before anything is removed from map.Pins.
            foreach (var pin in pins.Where(map.Pins.Contains).ToList())
            {
                map.Pins.Remove(pin);
            }
            foreach (var polygon in polygons.Where(map.Polygons.Contains).ToList())
            {
                map.Polygons.Remove(polygon);
            }
        }
    }
}
