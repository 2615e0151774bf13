/*
 * Serves as both the JSON shape of a puzzle list entry and the SQLite row. The three Clear flags
 * are filled by the list page from earlier stored rows rather than from the listed JSON names.
 */
using Newtonsoft.Json;
using SQLite;

namespace BelreMex.Items
{
    /// <summary>
    /// パズル一覧の1件。サーバーの一覧から作り、クリアしたレベル (星) と共に puzzle.db3 に保存する
    /// </summary>
    public class PuzzleItems
    {
        /// <summary>
        /// Id is the SQLite key and also the match the list page uses to carry stars across
        /// refreshes.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>画像のURL (一覧ではCDN上のパス)</summary>
        [JsonProperty("image")]
        public string ImageSource { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>2×2, 4×4, 8×8 をクリアした (銅・銀・金の星)</summary>
        public bool Clear04 { get; set; }
        public bool Clear16 { get; set; }
        public bool Clear64 { get; set; }
    }
}
