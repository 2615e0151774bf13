/*
 * Maps one JSON city record: a city code and name plus six double values bound to the JSON keys x,
 * y, llx, urx, lly and ury exactly as written.
 */
using Newtonsoft.Json;

namespace BelreMex.Items
{
    public class CityItems
    {
        [JsonProperty("city_code")]
        public int CityCode { get; set; }
        [JsonProperty("city_name")]
        public string CityName { get; set; }
        [JsonProperty("x")]
        public double X { get; set; }
        [JsonProperty("y")]
        public double Y { get; set; }
        [JsonProperty("llx")]
        public double Llx { get; set; }
        [JsonProperty("urx")]
        public double Urx { get; set; }
        [JsonProperty("lly")]
        public double Lly { get; set; }
        [JsonProperty("ury")]
        public double Ury { get; set; }
    }
}
