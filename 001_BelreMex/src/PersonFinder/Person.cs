/*
 * Maps PFIF person records and their notes from XML through XmlSerializer attributes, then derives
 * display strings from them. A Person holds zero or more Note elements. Its computed properties
 * pick the latest note by comparing EntryDate strings ordinally, fall back to a bundled icon when
 * there is no photo URL, and format the date with the localized format. They also localize sex and
 * status through Translate.Get. The XmlIgnore properties are read-only views built from the mapped
 * fields and take no part in serialization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using BelreMex.Converter;
using BelreMex.Localization;

namespace BelreMex.PersonFinder
{
    /// <summary>
    /// PFIF の person (検索結果の1人)。note は person の中に0個以上入る
    /// </summary>
    public class Person
    {
        /// <summary>
        /// Each element name matches a PFIF XML tag, and the values stay raw strings, so no date or
        /// number parsing happens during deserialization.
        /// </summary>
        [XmlElement("person_record_id")] public string PersonRecordId { get; set; }
        [XmlElement("entry_date")] public string EntryDate { get; set; }
        [XmlElement("author_name")] public string AuthorName { get; set; }
        [XmlElement("full_name")] public string FullName { get; set; }
        [XmlElement("alternate_names")] public string AlternateNames { get; set; }
        [XmlElement("description")] public string Description { get; set; }
        [XmlElement("sex")] public string Sex { get; set; }
        [XmlElement("age")] public string Age { get; set; }
        [XmlElement("photo_url")] public string PhotoUrl { get; set; }
        /// <summary>
        /// Initialized to an empty list, so a person with no note elements still gives the
        /// latest-note lookup a list to work on; each repeated note element becomes one entry.
        /// </summary>
        [XmlElement("note")] public List<Note> Notes { get; set; } = new List<Note>();

        /// <summary>最新の note (無ければ空の note)</summary>
        [XmlIgnore]
        public Note Note => Notes.OrderBy(n => n.EntryDate, StringComparer.Ordinal).LastOrDefault() ?? new Note();

        /// <summary>
        /// With a null or empty photo URL the view gets the icon resource named ic_pf_person
        /// through ImageResourceConverter; otherwise the URL is used as given.
        /// </summary>
        [XmlIgnore]
        public string ImagePhotoUrl => string.IsNullOrEmpty(PhotoUrl) ? ImageResourceConverter.Convert("ic_pf_person", null, null) : PhotoUrl;

        /// <summary>
        /// Uses the latest note's entry date and falls back to the person's own only when that is
        /// null, which includes the empty note made when there are none. Parsing is
        /// culture-invariant, and an unparsable or missing date gives an empty string instead of an
        /// exception.
        /// </summary>
        [XmlIgnore]
        public string EntryDateString => DateTime.TryParse(Note.EntryDate ?? EntryDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
            ? date.ToString(Translate.Get("DateTimeFormat")) : "";

        /// <summary>名前と性別 (PFIF の male / female / other は表示言語で)</summary>
        [XmlIgnore]
        public string NameAndSexString => string.IsNullOrEmpty(Sex) ? FullName
            : $"{FullName} ({Translate.Get(Sex == "male" ? "Male" : Sex == "female" ? "Female" : Sex == "other" ? "Other" : Sex)})";
    }

    /// <summary>
    /// PFIF の note (安否の書き込み)
    /// </summary>
    public class Note
    {
        /// <summary>
        /// Same raw-string mapping as Person; Status carries the PFIF status keyword that
        /// StatusString turns into display text.
        /// </summary>
        [XmlElement("note_record_id")] public string NoteRecordId { get; set; }
        /// <summary>ISO 8601 (UTC) の文字列なので、文字列の順が時刻の順</summary>
        [XmlElement("entry_date")] public string EntryDate { get; set; }
        [XmlElement("author_name")] public string AuthorName { get; set; }
        [XmlElement("author_phone")] public string AuthorPhone { get; set; }
        [XmlElement("status")] public string Status { get; set; }
        [XmlElement("text")] public string Text { get; set; }
        [XmlElement("last_known_location")] public string LastKnownLocation { get; set; }

        /// <summary>安否 (is_note_author なら StatusIsNoteAuthor の文言。文言が無ければそのまま)</summary>
        [XmlIgnore]
        public string StatusString
        {
            // Builds a translation key from the status keyword and returns the translated text, or
            // the raw keyword when no text was found.
            get
            {
                if (string.IsNullOrEmpty(Status)) return "";
                // Underscores become spaces, each word is title-cased with invariant rules, then
                // the spaces are dropped: "is_note_author" becomes "StatusIsNoteAuthor" and
                // "believed_alive" becomes "StatusBelievedAlive".
                var key = "Status" + CultureInfo.InvariantCulture.TextInfo.ToTitleCase(Status.Replace('_', ' ')).Replace(" ", "");
                var text = Translate.Get(key);
                // A lookup result equal to the key itself is treated as a missing translation, and
                // the raw status is shown instead.
                return text == key ? Status : text;
            }
        }
    }
}
