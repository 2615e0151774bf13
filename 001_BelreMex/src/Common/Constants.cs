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
    }
}
