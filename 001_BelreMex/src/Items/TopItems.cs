using Newtonsoft.Json;

namespace BelreMex.Items
{
    /// <summary>
    /// The home screen's status from the server.
    /// </summary>
    public class TopItems
    {
        /// <summary>
        /// True while shelters are open.
        /// </summary>
        [JsonProperty("shelter")]
        public bool Shelter { get; set; }
    }
}
