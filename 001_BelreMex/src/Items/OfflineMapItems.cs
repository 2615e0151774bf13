/*
 * SQLite row whose only column, the primary key CityCode, stands for one city.
 */
using SQLite;

namespace BelreMex.Items
{
    /// <summary>
    /// 市町村ごとのオフライン地図 (offlineMap.db3)
    /// </summary>
    public class OfflineMapItems
    {
        [PrimaryKey]
        public int CityCode { get; set; }
    }
}
