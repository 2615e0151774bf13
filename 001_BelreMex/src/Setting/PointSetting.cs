/*
 * Accumulates earned points in IDataStore; puzzle points are kept under "Points.Puzzle" and start
 * from 0, so adding 5 to a stored 10 stores 15.
 */
using BelreMex.Services;
using Xamarin.Forms;

namespace BelreMex.Setting
{
    /// <summary>
    /// 獲得ポイント
    /// </summary>
    public class PointSetting
    {
        static IDataStore Store => DependencyService.Get<IDataStore>();

        /// <summary>パズルのポイントを加算する</summary>
        public void UpPuzzle(int point)
        {
            Store.SetInt("Points.Puzzle", Store.GetInt("Points.Puzzle", 0) + point);
        }
    }
}
