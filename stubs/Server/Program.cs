// Stand-in for the app's backend and CDN (not reachable here): serves the files under data/, zips
// the resource folders there on request, keeps the registered devices in a JSON file and answers
// directions (Directions.cs); Person Finder's search and write (PersonFinder.cs).
using System.IO.Compression;
using System.Reflection;
using System.Text.Json;
using Microsoft.AspNetCore.StaticFiles;

ServerApp.Build(args).Run();

public static class ServerApp
{
    static readonly FileExtensionContentTypeProvider Types = new();

    /// <summary>
    /// The server for the command line: --urls (default http://localhost:5080), --data DIR (the
    /// data root, default data/ in the project folder), --store FILE (default store/users.json there).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var dir = typeof(ServerApp).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProjectDir").Value;
        var b = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = Directory.Exists(dir) ? dir : null });
        if (b.Configuration["urls"] == null) b.WebHost.UseUrls("http://localhost:5080");
        b.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var root = b.Environment.ContentRootPath;
        var data = Path.TrimEndingDirectorySeparator(Path.GetFullPath(b.Configuration["data"] ?? Path.Combine(root, "data")));
        var store = Path.GetFullPath(b.Configuration["store"] ?? Path.Combine(root, "store", "users.json"));
        var users = new Users(store);
        // Person Finder's records go next to the store: users.json → users.pfif.xml
        var finder = new PersonFinder(Path.ChangeExtension(store, ".pfif.xml"));
        var app = b.Build();
        app.MapGet("/data/{**path}", (string path) => Serve(Path.Combine(data, "data"), path));
        app.MapGet("/cdn/{**path}", (string path) => Serve(Path.Combine(data, "cdn"), path));
        app.MapGet("/maps/api/directions/json", (HttpRequest r) => Directions.Route(r.Query, data));
        app.MapPost("/register/device", async (HttpRequest r) =>
        {
            Device d;
            try { d = await JsonSerializer.DeserializeAsync<Device>(r.Body, Users.Read); } catch (JsonException) { d = null; }
            return d == null ? Results.BadRequest() : Results.Text(JsonSerializer.Serialize(users.Save(d)), Json);
        });
        app.MapGet("/personfinder/{repo}/api/search", (string q) => Results.Text(finder.Search(q), Xml));
        app.MapPost("/personfinder/{repo}/api/write", async (HttpRequest r) =>
            finder.Write(await new StreamReader(r.Body).ReadToEndAsync()) is string status ? Results.Text(status, Xml) : Results.BadRequest());
        return app;
    }

    const string Json = "application/json; charset=utf-8", Xml = "application/xml; charset=utf-8";

    /// <summary>The file at path under root, or for "x.zip" with a folder "x" there, that folder zipped.</summary>
    static IResult Serve(string root, string path)
    {
        var f = Path.GetFullPath(Path.Combine(root, path ?? ""));
        if (!f.StartsWith(root + Path.DirectorySeparatorChar)) return Results.NotFound();
        if (File.Exists(f))
            return Results.File(f, Path.GetExtension(f) switch
            {
                ".json" or ".geojson" => Json,
                ".html" => "text/html; charset=utf-8",
                _ => Types.TryGetContentType(f, out var t) ? t : "application/octet-stream"
            });
        return f.EndsWith(".zip") && Directory.Exists(f[..^4]) ? Results.Bytes(Zip(f[..^4]), "application/zip") : Results.NotFound();
    }

    /// <summary>The folder's contents as a zip (entries relative to it); a subfolder named *.zip goes in as a nested zip.</summary>
    public static byte[] Zip(string dir)
    {
        var m = new MemoryStream();
        using (var z = new ZipArchive(m, ZipArchiveMode.Create, true)) Add(z, dir, "");
        return m.ToArray();
    }

    static void Add(ZipArchive z, string dir, string prefix)
    {
        foreach (var f in Directory.GetFiles(dir).Order(StringComparer.Ordinal))
            using (var s = z.CreateEntry(prefix + Path.GetFileName(f)).Open()) using (var i = File.OpenRead(f)) i.CopyTo(s);
        foreach (var d in Directory.GetDirectories(dir).Order(StringComparer.Ordinal))
        {
            var name = prefix + Path.GetFileName(d);
            if (!name.EndsWith(".zip")) Add(z, d, name + "/");
            else using (var s = z.CreateEntry(name).Open()) s.Write(Zip(d));
        }
    }
}
