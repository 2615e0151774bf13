// Stand-in for the app's backend (not reachable here): the device registrations of
// POST register/device, kept as a JSON array in the store file.
using System.Text.Json;

/// <summary>The registered devices; the file is read and rewritten on each change.</summary>
class Users(string file)
{
    public static readonly JsonSerializerOptions Read = new() { PropertyNameCaseInsensitive = true };
    static readonly JsonSerializerOptions Write = new() { WriteIndented = true };
    static readonly object Gate = new();

    /// <summary>
    /// Stores d: a new record with a fresh UserId (and a PersonId, the device's id on Person Finder, if it
    /// has none) unless d.UserId is registered, whose record it replaces.
    /// </summary>
    public Device Save(Device d)
    {
        lock (Gate)
        {
            var list = File.Exists(file) ? JsonSerializer.Deserialize<List<Device>>(File.ReadAllText(file)) ?? [] : [];
            var i = string.IsNullOrEmpty(d.UserId) ? -1 : list.FindIndex(u => u.UserId == d.UserId);
            if (i < 0) { d.UserId = Guid.NewGuid().ToString("N"); list.Add(d); } else list[i] = d;
            if (string.IsNullOrEmpty(d.PersonId)) d.PersonId = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Written whole and then moved into place, so a reader never sees half a file.
            File.WriteAllText(file + ".new", JsonSerializer.Serialize(list, Write));
            File.Move(file + ".new", file, true);
            return d;
        }
    }
}

/// <summary>The app's UserSettingItems, with the same (PascalCase) names.</summary>
class Device
{
    public string UserId { get; set; }
    public string PersonId { get; set; }
    public string Lang { get; set; }
    public bool Push { get; set; }
    public int CityCode { get; set; }
    public int Sex { get; set; }
    public int BirthYear { get; set; }
    public string AppVersion { get; set; }
    public string OS { get; set; }
    public string DeviceToken { get; set; }
    public string UserAgent { get; set; }
    public PushSettings PushSettings { get; set; }
}

class PushSettings
{
    public bool BousaiMail { get; set; } = true;
    public bool Notice { get; set; } = true;
}
