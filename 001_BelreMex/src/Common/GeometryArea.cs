/*
 * Types that Newtonsoft fills from GeoJSON FeatureCollections: polygon areas tagged with a site
 * code, and plain lines. Only the features, the geometry coordinates and the code property are
 * mapped, and other GeoJSON members are ignored on read. Positions arrive as [longitude,
 * latitude], so readers such as MapUtility swap the two values.
 */
using Newtonsoft.Json;

namespace BelreMex.Common
{
    /// <summary>
    /// GeoJSON のポリゴンの FeatureCollection (座標は [経度, 緯度])
    /// </summary>
    public class GeometryArea
    {
        [JsonProperty("features")]
        public Feature[] Features { get; set; }

        public class Feature
        {
            [JsonProperty("properties")]
            public FeatureProperties Properties { get; set; }
            [JsonProperty("geometry")]
            public FeatureGeometry Geometry { get; set; }
        }

        public class FeatureProperties
        {
            /// <summary>避難場所のコード (EvacuationSiteItems.Code)</summary>
            [JsonProperty("code")]
            public int Code { get; set; }
        }

        public class FeatureGeometry
        {
            /// <summary>外周と穴のリング。外周は [0]</summary>
            [JsonProperty("coordinates")]
            public double[][][] Coordinates { get; set; }
        }
    }

    /// <summary>
    /// GeoJSON のラインの FeatureCollection (座標は [経度, 緯度])
    /// </summary>
    public class GeometryLine
    {
        [JsonProperty("features")]
        public Feature[] Features { get; set; }

        public class Feature
        {
            [JsonProperty("geometry")]
            public FeatureGeometry Geometry { get; set; }
        }

        public class FeatureGeometry
        {
            /// <summary>
            /// Indexed as [point][0 = longitude, 1 = latitude].
            /// </summary>
            [JsonProperty("coordinates")]
            public double[][] Coordinates { get; set; }
        }
    }
}
