/*
 * Maps one entry of the per-language shelter JSON onto properties and renames the snake_case
 * fields. Each of the three disaster flags feeds a JsonIgnore property that picks an icon name. A
 * view can therefore bind the icons directly, and those names are never written back to JSON.
 */
using Newtonsoft.Json;

namespace BelreMex.Items
{
    /// <summary>
    /// 避難所 (EvacuationShelters/{lang}.json)
    /// </summary>
    public class ShelterItems
    {
        [JsonProperty("shelter_id")]
        public int ShelterId { get; set; }
        [JsonProperty("shelter_name")]
        public string ShelterName { get; set; }
        /// <summary>分類 1～4 (ShelterClass1～4)</summary>
        [JsonProperty("classification")]
        public int Classification { get; set; }
        /// <summary>種別 (ShelterType1～)</summary>
        [JsonProperty("shelter_type")]
        public int ShelterType { get; set; }
        [JsonProperty("address")]
        public string Address { get; set; }
        [JsonProperty("lat")]
        public double Latitude { get; set; }
        [JsonProperty("lng")]
        public double Longitude { get; set; }
        [JsonProperty("tel")]
        public string Tel { get; set; }
        [JsonProperty("open_hours")]
        public string OpenHours { get; set; }
        /// <summary>標高</summary>
        [JsonProperty("altitude")]
        public string Altitude { get; set; }
        [JsonProperty("notes")]
        public string Notes { get; set; }
        [JsonProperty("flood")]
        public bool Flood { get; set; }
        [JsonProperty("earthquake")]
        public bool Earthquake { get; set; }
        [JsonProperty("tsunami")]
        public bool Tsunami { get; set; }

        /// <summary>災害ごとの適否のアイコン</summary>
        [JsonIgnore]
        public string FloodAvailable => Flood ? "ic_shelter_ok" : "ic_shelter_ng";
        /// <summary>
        /// Follows the same rule as FloodAvailable: true gives ic_shelter_ok and false gives
        /// ic_shelter_ng. A missing earthquake field deserializes as false, so it shows the NG
        /// icon, and the same holds for flood and tsunami.
        /// </summary>
        [JsonIgnore]
        public string EarthquakeAvailable => Earthquake ? "ic_shelter_ok" : "ic_shelter_ng";
        [JsonIgnore]
        public string TsunamiAvailable => Tsunami ? "ic_shelter_ok" : "ic_shelter_ng";
    }
}
