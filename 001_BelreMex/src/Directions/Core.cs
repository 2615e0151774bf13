/*
 * Requests a walking or driving route from the directions endpoint and parses the JSON with
 * Newtonsoft into the Route, Leg and Step classes. It returns them together with a flat list of
 * map positions that trace the first route. The request goes through the shared App.WebRequest, so
 * a network failure arrives as a marker string and becomes null here. Step also gives its HTML
 * instructions as plain text through HtmlAgilityPack.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BelreMex.Common;
using BelreMex.Items;
using HtmlAgilityPack;
using Newtonsoft.Json;

namespace BelreMex.Directions
{
    /// <summary>
    /// 経路検索 (Directions API, Constants.DirectionsUrl)
    /// </summary>
    public static class Core
    {
        /// <summary>
        /// 2点間の経路。mode は 0:徒歩 1:車。経路が無い・取得できない時はnull
        /// </summary>
        public static async Task<DirectionItems> Route(int mode, double fromLat, double fromLng, double toLat, double toLng)
        {
            // Invariant culture keeps "." as the decimal separator on devices whose locale uses a
            // comma, so 35.4 stays "35.4". Any mode other than 1 is sent as walking.
            var query = new Dictionary<string, string>
            {
                { "origin", string.Format(CultureInfo.InvariantCulture, "{0},{1}", fromLat, fromLng) },
                { "destination", string.Format(CultureInfo.InvariantCulture, "{0},{1}", toLat, toLng) },
                { "mode", mode == 1 ? "driving" : "walking" },
                { "language", App.User.Lang },
            };
            // Waits 10 seconds at most before the request becomes RESPONSE_ERROR.
            var json = await App.WebRequest.GetAsync(Constants.DirectionsUrl, query, 10);
            // Returns null when the body is not valid JSON, the status is not "OK", or no route
            // has a leg.
            if (!Functions.DeserializeObject(json, out Response response) || response.Status != "OK"
                || response.Routes == null || !response.Routes.Any(x => x.Legs?.Count > 0))
            {
                return null;
            }
            // 線は各区間の始点と最後の終点を結ぶ
            var legs = response.Routes[0].Legs;
            // For a leg whose steps start at A, B and C and that ends at D, the line is A, B, C,
            // D, because step end points are not used.
            var points = legs.SelectMany(x => x.Steps.Select(s => s.StartLocation)).Append(legs.Last().EndLocation);
            return new DirectionItems
            {
                Routes = response.Routes,
                Positions = points.Select(x => new Xamarin.Forms.GoogleMaps.Position(x.Latitude, x.Longitude)).ToList()
            };
        }

        /// <summary>
        /// Only the status and routes members of the response are mapped.
        /// </summary>
        class Response
        {
            [JsonProperty("status")]
            public string Status { get; set; }
            [JsonProperty("routes")]
            public List<Route> Routes { get; set; }
        }
    }

    public class Route
    {
        [JsonProperty("bounds")]
        public Bounds Bounds { get; set; }
        [JsonProperty("legs")]
        public List<Leg> Legs { get; set; }
    }

    public class Bounds
    {
        [JsonProperty("northeast")]
        public LatLng Northeast { get; set; }
        [JsonProperty("southwest")]
        public LatLng Southwest { get; set; }
    }

    public class LatLng
    {
        [JsonProperty("lat")]
        public double Latitude { get; set; }
        [JsonProperty("lng")]
        public double Longitude { get; set; }
    }

    /// <summary>
    /// 距離・時間 (表示文字と値)
    /// </summary>
    public class TextValue
    {
        [JsonProperty("text")]
        public string Text { get; set; }
        /// <summary>
        /// In the Directions API this is metres for a distance and seconds for a duration.
        /// </summary>
        [JsonProperty("value")]
        public int Value { get; set; }
    }

    public class Leg
    {
        [JsonProperty("distance")]
        public TextValue Distance { get; set; }
        [JsonProperty("duration")]
        public TextValue Duration { get; set; }
        [JsonProperty("end_location")]
        public LatLng EndLocation { get; set; }
        [JsonProperty("steps")]
        public List<Step> Steps { get; set; }
    }

    public class Step
    {
        [JsonProperty("distance")]
        public TextValue Distance { get; set; }
        [JsonProperty("duration")]
        public TextValue Duration { get; set; }
        [JsonProperty("start_location")]
        public LatLng StartLocation { get; set; }
        [JsonProperty("html_instructions")]
        public string HtmlInstructions { get; set; }

        /// <summary>案内文 (HTMLを除いた文字)</summary>
        [JsonIgnore]
        public string SourceText
        {
            get
            {
                // The text is parsed again on every read of the property.
                var document = new HtmlDocument();
                document.LoadHtml(HtmlInstructions ?? "");
                // InnerText drops the tags and DeEntitize turns entities such as &amp; into
                // characters, so "Turn <b>left</b>" becomes "Turn left".
                return HtmlEntity.DeEntitize(document.DocumentNode.InnerText);
            }
        }
    }
}
