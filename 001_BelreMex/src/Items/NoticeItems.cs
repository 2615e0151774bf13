/*
 * Maps one server notice from JSON, keyed by Id for a SQLite table, with a local unread flag that
 * bound views follow.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using SQLite;

namespace BelreMex.Items
{
    /// <summary>
    /// One notice as received from the server; read notices are kept in notice.db3.
    /// </summary>
    public class NoticeItems : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsUnread; it starts false, so a notice counts as read until something
        /// sets the flag.
        /// </summary>
        bool isUnread;

        public event PropertyChangedEventHandler PropertyChanged;

        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("language")]
        public string Language { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }
        [JsonProperty("publish_start")]
        public DateTime PublishStart { get; set; }
        [JsonProperty("publish_end")]
        public DateTime PublishEnd { get; set; }
        [JsonProperty("is_telop")]
        public bool IsTelop { get; set; }

        /// <summary>
        /// Not yet read on this device; not serialized.
        /// </summary>
        [JsonIgnore]
        public bool IsUnread
        {
            get => isUnread;
            set
            {
                isUnread = value;
                // Raised on every set, even when the value is unchanged; the null check skips it
                // when no view has subscribed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsUnread)));
            }
        }
    }
}
