using Newtonsoft.Json;

namespace BelreMex.Items
{
    /// <summary>
    /// Push categories the device receives; both are on until changed.
    /// </summary>
    public class PushSettings
    {
        [JsonProperty("BousaiMail")]
        public bool BousaiMail { get; set; } = true;
        [JsonProperty("Notice")]
        public bool Notice { get; set; } = true;
    }
}
