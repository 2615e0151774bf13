/*
 * Plain mutable record for one row of the map search list; SearchWord joins Text and Detail with a
 * single space, so one substring match covers both fields.
 */
namespace BelreMex.Items
{
    /// <summary>
    /// 地図検索の一覧の項目 (避難所か避難場所)
    /// </summary>
    public class MapSearchItems
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Detail { get; set; }
        /// <summary>並び順 (種別・コード・距離)</summary>
        public double OrderId { get; set; }
        public string GroupName { get; set; }
        public double DistanceMeter { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public object Tag { get; set; }

        /// <summary>文字検索の対象 (名前と詳細)</summary>
        public string SearchWord => $"{Text} {Detail}";
    }
}
