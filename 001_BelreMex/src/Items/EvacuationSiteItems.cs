/*
 * Maps one JSON evacuation site record with its code, name, ward, opening hours and
 * classification, and holds coordinates that are not taken from the JSON.
 */
using Newtonsoft.Json;

namespace BelreMex.Items
{
    public class EvacuationSiteItems
    {
        [JsonProperty("code")]
        public int Code { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("ward")]
        public string Ward { get; set; }
        [JsonProperty("open_hours")]
        public string OpenHours { get; set; }  // 時間
        [JsonProperty("classification")]
        public string Classification { get; set; }  // 区分
        /// <summary>
        /// JsonIgnore means deserializing leaves this and Longitude at 0 until other code sets
        /// them.
        /// </summary>
        [JsonIgnore]
        public double Latitude { get; set; }
        [JsonIgnore]
        public double Longitude { get; set; }
    }
}
