using System;
using Xamarin.Forms.GoogleMaps;

namespace BelreMex.Pages.Maps
{
    /// <summary>
    /// 移動位置決定後のイベントを設定
    /// </summary>

    public class MoveUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// 移動する緯度と経度
        /// </summary>
        /// <value>To position.</value>
        public Position ToPosition { get; private set; }

        /// <summary>
        /// Identifies the chosen place. Like ToPosition, it is fixed at construction.
        /// </summary>
        public int ShelterId { get; private set; }
        /// <param name="toPosition">To position.</param>
        /// <param name="ShelterId">ShelterID</param>
        public MoveUpdateEventArgs(Position toPosition, int ShelterId)
        {
            ToPosition = toPosition;
            this.ShelterId = ShelterId;
        }
    }
}
