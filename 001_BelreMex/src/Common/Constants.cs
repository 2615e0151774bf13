using Xamarin.Forms;

namespace BelreMex.Common
{
    /// <summary>
    /// アプリ全体の定数と接続先の設定
    /// </summary>
    public static class Constants
    {
        /// <summary>テーマ色</summary>
        public static readonly Color ThemeColor = Color.FromHex("#009378");
        /// <summary>ナビゲーションバーの文字色</summary>
        public static readonly Color ThemeTitleColor = Color.White;

        /// <summary>市区町村コード</summary>
        public const int CityCode = 999001;

        /// <summary>APIのベースURL</summary>
        public static string ApiUrl = "http://localhost:5080/";
        /// <summary>CDNのベースURL</summary>
        public static string CdnUrl = "http://localhost:5080/cdn/";
        /// <summary>Person Finder (安否情報) のベースURL</summary>
        public static string PersonFinderUrl = "http://localhost:5080/personfinder/japan/";
        /// <summary>経路検索 (Directions API) のURL</summary>
        public static string DirectionsUrl = "http://localhost:5080/maps/api/directions/json";

        /// <summary>市域の範囲 (左下 LLX,LLY と右上 URX,URY。x は経度、y は緯度)</summary>
        public const double LLX = 139.600, LLY = 35.400, URX = 139.690, URY = 35.480;
        /// <summary>現在地を表示する地図の拡大率 (市域全体を表示する時は余白)</summary>
        public const int Zoom = 13;
    }
}
