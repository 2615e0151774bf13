/*
 * Maps one JSON disaster message with its id, subject, body, type and date, and offers that date
 * as localized display text.
 */
using System;
using Newtonsoft.Json;
using BelreMex.Localization;

namespace BelreMex.Items
{
    public class DisasterInfoItems
    {
        [JsonProperty("mail_id")]
        public int Id { get; set; }
        /// <summary>
        /// Read from the JSON key Subject but exposed here as Name.
        /// </summary>
        [JsonProperty("Subject")] // 題名
        public string Name { get; set; }
        [JsonProperty("body")] // 本文
        public string Body { get; set; }
        [JsonProperty("mail_type")] // データ種別
        public string MailType { get; set; }
        [JsonProperty("date")]
        public DateTime UpdatedAt { get; set; }
        
        /// <summary>
        /// Formats UpdatedAt with the pattern Translate returns for the DateTimeFormat key;
        /// JsonIgnore keeps this derived text out of serialization.
        /// </summary>
        [JsonIgnore]
        public string Updated => UpdatedAt.ToString(Translate.Get("DateTimeFormat"));
    }
}
