// Stand-in for the directions service (Google Directions API, not reachable here): an L-shaped route between
// the two points, in its JSON shape; lengths from the great-circle formula, times from walking or driving speeds.
using System.Globalization;
using System.Text.Json;

static class Directions
{
    /// <summary>GET ?origin=lat,lng&destination=lat,lng&mode=walking|driving&language=xx; texts from data/directions/{language}.json.</summary>
    public static IResult Route(IQueryCollection q, string data)
    {
        double[] from = Point(q["origin"]), to = Point(q["destination"]);
        var file = Path.Combine(data, "directions", Path.GetFileName(q["language"].ToString()) + ".json");
        // Only lat,lng pairs are taken, and a missing language file also gives INVALID_REQUEST;
        // Google also accepts addresses and place IDs, and treats language as optional.
        if (from == null || to == null || !File.Exists(file)) return Results.Json(new { status = "INVALID_REQUEST", routes = Array.Empty<object>() });
        var words = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
        // Any mode but driving, an absent one included, is walked here; Google defaults to
        // driving.
        bool driving = q["mode"] == "driving";
        double speed = driving ? 30000 / 3600.0 : 4800 / 3600.0;
        // Walking goes east-west first, driving north-south first.
        double[] corner = driving ? [to[0], from[1]] : [from[0], to[1]];
        var points = new[] { from, corner, to }.Where((p, i) => i == 0 || Meters(p, i == 1 ? from : corner) >= 1).ToList();
        var steps = new List<object>();
        double total = 0, lastBearing = -1;
        for (int i = 0; i + 1 < points.Count; i++)
        {
            double m = Meters(points[i], points[i + 1]), bearing = Bearing(points[i], points[i + 1]);
            var html = lastBearing < 0
                ? string.Format(words["head"][0], words["dirs"][(int)Math.Round(bearing / 90) % 4])
                : string.Format(words["turn"][0], words["turns"][(bearing - lastBearing + 360) % 360 < 180 ? 1 : 0]);
            steps.Add(new { distance = Distance(m, words), duration = Duration(m / speed, words), start_location = Loc(points[i]), end_location = Loc(points[i + 1]), html_instructions = html, travel_mode = driving ? "DRIVING" : "WALKING" });
            total += m;
            lastBearing = bearing;
        }
        var bounds = new { northeast = Loc([points.Max(p => p[0]), points.Max(p => p[1])]), southwest = Loc([points.Min(p => p[0]), points.Min(p => p[1])]) };
        var leg = new { distance = Distance(total, words), duration = Duration(total / speed, words), start_location = Loc(from), end_location = Loc(to), steps };
        // No overview_polyline or step polyline is sent, though Google's routes carry both, and no
        // API key is asked for.
        return Results.Json(new { status = "OK", routes = new[] { new { bounds, legs = new[] { leg }, summary = "" } } });
    }

    static double[] Point(string s)
    {
        var p = (s ?? "").Split(',');
        return p.Length == 2 && double.TryParse(p[0], CultureInfo.InvariantCulture, out var lat) && double.TryParse(p[1], CultureInfo.InvariantCulture, out var lng)
            && Math.Abs(lat) <= 90 && Math.Abs(lng) <= 180 ? [lat, lng] : null;
    }

    static object Loc(double[] p) => new { lat = p[0], lng = p[1] };

    static double Rad(double d) => d * Math.PI / 180;

    static double Meters(double[] a, double[] b)
    {
        var h = Math.Pow(Math.Sin(Rad(b[0] - a[0]) / 2), 2) + Math.Cos(Rad(a[0])) * Math.Cos(Rad(b[0])) * Math.Pow(Math.Sin(Rad(b[1] - a[1]) / 2), 2);
        return 2 * 6371008.8 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
    }

    static double Bearing(double[] a, double[] b)
    {
        var y = Math.Sin(Rad(b[1] - a[1])) * Math.Cos(Rad(b[0]));
        var x = Math.Cos(Rad(a[0])) * Math.Sin(Rad(b[0])) - Math.Sin(Rad(a[0])) * Math.Cos(Rad(b[0])) * Math.Cos(Rad(b[1] - a[1]));
        return (Math.Atan2(y, x) * 180 / Math.PI + 360) % 360;
    }

    static object Distance(double m, Dictionary<string, string[]> w) => new
    {
        text = m < 1000 ? string.Format(w["m"][0], Math.Round(m)) : string.Format(CultureInfo.InvariantCulture, w["km"][0], Math.Round(m / 1000, 1)),
        value = (int)Math.Round(m)
    };

    static object Duration(double s, Dictionary<string, string[]> w)
    {
        var mins = Math.Max(1, (int)Math.Round(s / 60));
        return new { text = mins < 60 ? string.Format(w["min"][0], mins) : string.Format(w["hour"][0], mins / 60, mins % 60), value = (int)Math.Round(s) };
    }
}
