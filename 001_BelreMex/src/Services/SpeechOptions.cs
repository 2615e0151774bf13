namespace BelreMex.Services
{
    /// <summary>
    /// Every member may stay null; no range is checked for Pitch or Volume here.
    /// </summary>
    public class SpeechOptions
    {
        /// <summary>Gets or sets the speech locale.</summary>
        /// <value>The speech locale.</value>
        public Locale Locale { get; set; }

        /// <summary>Gets or sets the speech pitch.</summary>
        /// <value>The speech pitch.</value>
        public float? Pitch { get; set; }

        /// <summary>Gets or sets the speech volume.</summary>
        /// <value>The speech volume.</value>
        public float? Volume { get; set; }
    }
}
