// Stand-in for the Person Finder API (api/search, api/write; not reachable here): PFIF 1.4 records
// kept in an XML file, persons with their notes nested, as the search answers them.
using System.Xml;
using System.Xml.Linq;

/// <summary>The written persons and notes; the file is read and rewritten on each write.</summary>
class PersonFinder(string file)
{
    static readonly XNamespace Pfif = "http://zesty.ca/pfif/1.4";
    static readonly XNamespace Status = "http://zesty.ca/pfif/1.4/status";
    static readonly object Gate = new();

    XDocument Load() => File.Exists(file) ? XDocument.Load(file)
        : new XDocument(new XElement(Pfif + "pfif", new XAttribute(XNamespace.Xmlns + "pfif", Pfif)));

    static string Id(XElement e, string name) => (string)e.Element(Pfif + name) ?? "";

    /// <summary>
    /// Stores the persons and notes of a PFIF document (a record with a known id replaces the old
    /// one); a note whose person is nowhere is skipped. Null when the body is not PFIF.
    /// </summary>
    public string Write(string body)
    {
        XElement posted;
        try { posted = XDocument.Parse(body).Root; } catch (XmlException) { return null; }
        if (posted?.Name != Pfif + "pfif") return null;
        lock (Gate)
        {
            var doc = Load();
            var persons = doc.Root.Elements(Pfif + "person").ToDictionary(p => Id(p, "person_record_id"));
            int personCount = 0, noteCount = 0;
            List<string> personsSkipped = [], notesSkipped = [];
            foreach (var p in posted.Elements(Pfif + "person"))
            {
                var id = Id(p, "person_record_id");
                if (id == "") { personsSkipped.Add("person_record_id is missing"); continue; }
                var kept = new XElement(p);
                kept.Elements(Pfif + "note").Remove();
                if (persons.TryGetValue(id, out var old)) { kept.Add(old.Elements(Pfif + "note")); old.Remove(); }
                doc.Root.Add(persons[id] = kept);
                personCount++;
            }
            var notes = posted.Elements(Pfif + "note").Concat(posted.Elements(Pfif + "person").Elements(Pfif + "note")).ToList();
            foreach (var n in notes)
            {
                var pid = n.Parent.Name == Pfif + "person" ? Id(n.Parent, "person_record_id") : Id(n, "person_record_id");
                if (!persons.TryGetValue(pid, out var person)) { notesSkipped.Add($"no person {pid} for note {Id(n, "note_record_id")}"); continue; }
                person.Elements(Pfif + "note").Where(o => Id(o, "note_record_id") == Id(n, "note_record_id")).Remove();
                person.Add(new XElement(n));
                noteCount++;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            doc.Save(file + ".new");
            File.Move(file + ".new", file, true);
            var status = new XElement(Status + "status", new XAttribute(XNamespace.Xmlns + "status", Status),
                Result("pfif:person", posted.Elements(Pfif + "person").Count(), personCount, personsSkipped),
                Result("pfif:note", notes.Count, noteCount, notesSkipped));
            return status.ToString();
        }
    }

    static XElement Result(string type, int parsed, int written, IEnumerable<string> skipped) =>
        new(Status + "write", new XElement(Status + "record_type", type), new XElement(Status + "parsed", parsed),
            new XElement(Status + "written", written), new XElement(Status + "skipped", skipped.Select(s => new XElement(Status + "record", s))));

    /// <summary>The persons whose names hold every word of the query, with their notes, as a PFIF document.</summary>
    public string Search(string query)
    {
        var words = (query ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        lock (Gate)
        {
            var doc = Load();
            var result = new XElement(Pfif + "pfif", new XAttribute(XNamespace.Xmlns + "pfif", Pfif),
                doc.Root.Elements(Pfif + "person").Where(p => words.Length > 0 && words.All(w =>
                    new[] { "full_name", "given_name", "family_name", "alternate_names" }
                        .Any(f => Id(p, f).Contains(w, StringComparison.OrdinalIgnoreCase)))));
            return new XDeclaration("1.0", "utf-8", null) + "\n" + result;
        }
    }
}
