/*
 * Describes a hazard map layer and its legend as read from JSON, plus a few values for display.
 * The display values are computed from the read fields each time they are accessed, and JsonIgnore
 * keeps them out of serialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BelreMex.Items
{
    /// <summary>
    /// ハザードマップのレイヤー (hazard/{lang}.json)。タイルは hazard/{Id}.zip
    /// </summary>
    public class MapLayerItems
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("layer_name")]
        public string LayerName { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("zindex")]
        public int Zindex { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("legend")]
        public List<MapLegendItems> Legend { get; set; }

        /// <summary>
        /// Lets the view hide the description area when the description is null or empty.
        /// </summary>
        [JsonIgnore]
        public bool DescriptionIsVisible => !string.IsNullOrEmpty(Description);
    }

    /// <summary>
    /// ハザードマップの凡例 (色と名前)
    /// </summary>
    public class MapLegendItems
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("color")]
        public string ColorCode { get; set; }
        [JsonProperty("border_color")]
        public string BorderColorCode { get; set; }
        [JsonProperty("border_width")]
        public double BorderWidth { get; set; }

        /// <summary>
        /// Parsed from the hex code on every read.
        /// </summary>
        [JsonIgnore]
        public Color Color => Color.FromHex(ColorCode);
        [JsonIgnore]
        public Color BorderColor => string.IsNullOrEmpty(BorderColorCode) ? Color.Transparent : Color.FromHex(BorderColorCode);
    }
}
