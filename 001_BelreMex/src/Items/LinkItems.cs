using Newtonsoft.Json;

namespace BelreMex.Items
{
    /// <summary>
    /// One link, grouped by its type, as received from the server.
    /// </summary>
    public class LinkItems
    {
        [JsonProperty("type")]
        public int Type { get; set; }
        [JsonProperty("type_name")]
        public string TypeName { get; set; }
        [JsonProperty("sort_order")]
        public int SortOrder { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("link")]
        public string Link { get; set; }
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
    }
}
