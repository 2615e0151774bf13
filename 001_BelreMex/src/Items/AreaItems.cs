/*
 * Maps one JSON area record, which carries its own code and name together with the code and name
 * of the group it belongs to.
 */
using Newtonsoft.Json;

namespace BelreMex.Items
{
    public class AreaItems
    {
        [JsonProperty("group_code")]
        public int GroupCode { get; set;}
        [JsonProperty("group_name")]
        public string GroupName { get; set;}
        [JsonProperty("code")]
        public int Code { get; set;}
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
