using System;
using Xamarin.Forms.GoogleMaps;

namespace BelreMex.Pages.Maps
{
    /// <summary>
    /// ルート移動決定後のイベントを設定
    /// </summary>
    public class RouteUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// 経路街区名を取得
        /// </summary>
        public string ToName { get; private set; }

        /// <summary>
        /// 経由緯度と経度を取得
        /// </summary>
        public Position ToPosition { get; private set; }

        /// <summary>
        /// 標高をを取得
        /// </summary>
        public string ToAltitude { get; set; }

        /// <param name="toPosition">緯度と経度</param>
        /// <param name="toName">街区名</param>
        /// <param name="toAltitude">標高</param>
        public RouteUpdateEventArgs(Position toPosition, string toName, string toAltitude = "---")
        {
            ToName = toName;
            ToPosition = toPosition;
            // Altitude is text and defaults to "---" when none is given. Unlike the other
            // properties, it stays publicly settable after construction.
            ToAltitude = toAltitude;
        }
    }
}
