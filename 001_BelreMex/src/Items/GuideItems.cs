using System;
using Newtonsoft.Json;
using SQLite;

namespace BelreMex.Items
{
    /// <summary>
    /// One guide article as received from the server; the list is kept in guide.db3 for offline use.
    /// </summary>
    public class GuideItems
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("language")]
        public string Language { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("sort_order")]
        public int SortOrder { get; set; }
    }
}
