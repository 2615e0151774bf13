/*
 * JSON shape of one shelter's opening report. The three Visible properties are JsonIgnore helpers
 * for views, and each is true only when its text is neither null nor empty. A row can therefore
 * hide a blank field without a converter.
 */
using Newtonsoft.Json;

namespace BelreMex.Items
{
    /// <summary>
    /// One shelter with its opening status, as received from the server.
    /// </summary>
    public class ShelterSoltetiaNetItems
    {
        [JsonProperty("city_name")]
        public string CityName { get; set; }
        /// <summary>
        /// ClassCode and ClassNumber are read as integers, so a missing class_code or class_number
        /// deserializes as 0.
        /// </summary>
        [JsonProperty("class_code")]
        public int ClassCode { get; set; }
        [JsonProperty("class_number")]
        public int ClassNumber { get; set; }
        [JsonProperty("shelter_name")]
        public string ShelterName { get; set; }
        [JsonProperty("address")]
        public string Address { get; set; }
        /// <summary>
        /// Non-empty while the shelter is open.
        /// </summary>
        [JsonProperty("open")]
        public string Open { get; set; }
        [JsonProperty("open_info")]
        public string OpenInfo { get; set; }
        [JsonProperty("evacuees")]
        public string Evacuees { get; set; }
        [JsonProperty("notes")]
        public string Notes { get; set; }

        [JsonIgnore]
        public bool OpenInfoVisible => !string.IsNullOrEmpty(OpenInfo);
        [JsonIgnore]
        public bool EvacueesVisible => !string.IsNullOrEmpty(Evacuees);
        [JsonIgnore]
        public bool NotesVisible => !string.IsNullOrEmpty(Notes);
    }
}
