/*
 * Carries the device registration in both directions as JSON whose field names match the property
 * names. PushSettings is a nested object: if that field is absent it stays null, while a freshly
 * created PushSettings has both categories on.
 */
using Newtonsoft.Json;

namespace BelreMex.Items
{
    /// <summary>
    /// Device registration record, sent to and returned by the server.
    /// </summary>
    public class UserSettingItems
    {
        [JsonProperty("UserId")]
        public string UserId { get; set; }
        [JsonProperty("PersonId")]
        public string PersonId { get; set; }
        [JsonProperty("Lang")]
        public string Lang { get; set; }
        /// <summary>
        /// Push is a single flag, separate from the per-category flags inside PushSettings.
        /// </summary>
        [JsonProperty("Push")]
        public bool Push { get; set; }
        [JsonProperty("CityCode")]
        public int CityCode { get; set; }
        [JsonProperty("Sex")]
        public int Sex { get; set; }
        [JsonProperty("BirthYear")]
        public int BirthYear { get; set; }
        [JsonProperty("AppVersion")]
        public string AppVersion { get; set; }
        [JsonProperty("OS")]
        public string OS { get; set; }
        [JsonProperty("DeviceToken")]
        public string DeviceToken { get; set; }
        [JsonProperty("UserAgent")]
        public string UserAgent { get; set; }
        [JsonProperty("PushSettings")]
        public PushSettings PushSettings { get; set; }
    }
}
