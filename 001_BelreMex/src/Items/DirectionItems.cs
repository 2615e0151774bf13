/*
 * Holds a route search result: the parsed routes and the list of positions for drawing the line on
 * the map.
 */
using System.Collections.Generic;
using BelreMex.Directions;

namespace BelreMex.Items
{
    /// <summary>
    /// 経路検索の結果
    /// </summary>
    public class DirectionItems
    {
        public List<Route> Routes { get; set; }
        /// <summary>経路の線</summary>
        public List<Xamarin.Forms.GoogleMaps.Position> Positions { get; set; }
    }
}
