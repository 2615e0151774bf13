/*
 * Holds one platform's target app version and update URL, as read from JSON.
 */
using Newtonsoft.Json;

namespace BelreMex.Items
{
    public class AppInfoItems
    {
        [JsonProperty("TargetVersion")]
        public string TargetVersion { get; set; }
        [JsonProperty("UpdateUrl")]
        public string UpdateUrl { get; set; }
    }
}
