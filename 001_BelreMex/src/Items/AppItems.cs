/*
 * Maps a JSON app-status document: service-end fields, the latest resource version, and a separate
 * AppInfoItems entry for Android and for iOS, each bound by the exact key in its attribute.
 */
using System;
using Newtonsoft.Json;

namespace BelreMex.Items
{
    public class AppItems
    {
        [JsonProperty("EndOfService")]
        public int EndOfService { get; set; }
        /// <summary>
        /// Nullable, so an absent or null date in the JSON stays null rather than becoming
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("EndOfServiceDate")]
        public DateTime? EndOfServiceDate { get; set; }
        [JsonProperty("EndOfServiceUrl")]
        public string EndOfServiceUrl { get; set; }
        [JsonProperty("ResourceVersion")]
        public ResourceVersionItems ResourceVersion { get; set; }  // 最新情報バージョン
        [JsonProperty("Android")]
        public AppInfoItems Android { get; set; }  // Android用最新アプリ情報
        [JsonProperty("iOS")]
        public AppInfoItems iOS { get; set; }  // iOS用最新アプリ情報
    }
}
