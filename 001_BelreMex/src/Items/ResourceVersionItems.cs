/*
 * JSON shape holding one version string per resource package, each mapped from the same-named
 * field. The values stay as strings, so any comparison of versions is left to the caller.
 */
using Newtonsoft.Json;

namespace BelreMex.Items
{
    /// <summary>
    /// Latest version of each downloadable resource package.
    /// </summary>
    public class ResourceVersionItems
    {
        [JsonProperty("HazardMap")]
        public string HazardMap { get; set; }
        [JsonProperty("OfflineMap")]
        public string OfflineMap { get; set; }
        [JsonProperty("Contents")]
        public string Contents { get; set; }
        [JsonProperty("EvacuationSite")]
        public string EvacuationSite { get; set; }
        [JsonProperty("EvacuationShelters")]
        public string EvacuationShelters { get; set; }
        [JsonProperty("Images")]
        public string Images { get; set; }
    }
}
