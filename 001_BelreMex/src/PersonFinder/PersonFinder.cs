/*
 * Works with a PFIF-based person-search service: it exposes the read and write endpoint URLs,
 * turns a search reply into a PfifSearch holding its person records, and builds the XML body for a
 * write. Search and WriteBuffer share no state and can be called in any order. Search expects a
 * full reply document and returns null when the reply cannot be mapped onto PfifSearch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Serialization;

namespace BelreMex.PersonFinder
{
    public class PersonFinder
    {
        /// <summary>
        /// Contains one format slot, {0}, for the search query. Both are built from Constants.PersonFinderUrl.
        /// </summary>
        public static string READ_URL => Common.Constants.PersonFinderUrl + "api/search?key=YOUR_API_KEY&q={0}";
        /// <summary>
        /// Unlike READ_URL, this has no format slot.
        /// </summary>
        public static string WRITE_URL => Common.Constants.PersonFinderUrl + "api/write?key=YOUR_API_KEY";

        public PfifSearch Search(string xml)
        {
            PfifSearch result = new PfifSearch();

            // Removing "pfif:" leaves unprefixed, namespace-less element names that match the
            // XmlRoot and XmlElement names; the same text inside data values is removed too. A
            // null xml throws here; a reply that is not PFIF gives null.
            try
            {
                using (StringReader s_reader = new StringReader(xml.Replace("pfif:", "")))
                using (XmlReader x_reader = XmlReader.Create(s_reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    // The serializer finds the root through the XmlRoot("pfif") attribute on
                    // PfifSearch.
                    XmlSerializer xs = new XmlSerializer(typeof(PfifSearch));
                    result = xs.Deserialize(x_reader) as PfifSearch;
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Builds one PFIF document holding a person and a note that points back to it. Slots: {0}
        /// record id, {1} full name, {2} sex, {3} phone, {4} text, {5} location, {6} app name, {7}
        /// entry time, {8} expiry time. For example, record_id "42" gives the person id
        /// ".../person.42" and the note id ".../person.42.1".
        /// </summary>
        public string WriteBuffer(string record_id, string fullname, int sex, string phone, string text, string last_known_location)
        {
            string sex_string = "";
            // Any sex value other than 1, 2 or 3 leaves the string empty, which gives an empty sex
            // element.
            switch (sex)
            {
                case 1: sex_string = "male"; break;
                case 2: sex_string = "female"; break;
                case 3: sex_string = "other"; break;
            }

            string entry_date, expiry_date, xml;
            // The "u" pattern puts a space between date and time and ends in Z. Swapping the space
            // for T gives the ISO 8601 form that these elements use. UtcNow keeps the Z suffix
            // correct.
            entry_date = DateTime.UtcNow.ToString("u").Replace(" ", "T");
            expiry_date = DateTime.UtcNow.AddMonths(1).ToString("u").Replace(" ", "T");

            // The template has no literal braces, because string.Format would treat them as slots.
            xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            xml += "<pfif:pfif xmlns:pfif=\"http://zesty.ca/pfif/1.4\">";
            xml += "<pfif:person>";
            xml += "<pfif:person_record_id>app.disaster.example/person.{0}</pfif:person_record_id>";
            xml += "<pfif:source_name>{6}</pfif:source_name>";
            xml += "<pfif:source_date>{7}</pfif:source_date>";
            xml += "<pfif:entry_date>{7}</pfif:entry_date>";
            xml += "<pfif:expiry_date>{8}</pfif:expiry_date>";
            xml += "<pfif:author_name>{6}</pfif:author_name>";
            xml += "<pfif:author_phone>{3}</pfif:author_phone>";
            xml += "<pfif:full_name>{1}</pfif:full_name>";
            xml += "<pfif:sex>{2}</pfif:sex>";
            xml += "</pfif:person>";
            xml += "<pfif:note>";
            xml += "<pfif:note_record_id>app.disaster.example/person.{0}.1</pfif:note_record_id>";
            xml += "<pfif:person_record_id>app.disaster.example/person.{0}</pfif:person_record_id>";
            // The note's author is the person's own full name, while the person record's author is
            // the app name.
            xml += "<pfif:author_name>{1}</pfif:author_name>";
            xml += "<pfif:author_phone>{3}</pfif:author_phone>";
            xml += "<pfif:source_date>{7}</pfif:source_date>";
            xml += "<pfif:entry_date>{7}</pfif:entry_date>";
            xml += "<pfif:status>is_note_author</pfif:status>";
            xml += "<pfif:text>{4}</pfif:text>";
            xml += "<pfif:last_known_location>{5}</pfif:last_known_location>";
            xml += "</pfif:note>";
            xml += "</pfif:pfif>";

            // User values and the app name pass through SecurityElement.Escape, so characters such
            // as < and & become entities and cannot break the markup. The two dates are built here
            // and are left as they are.
            return string.Format(xml,
                SecurityElement.Escape(record_id),
                SecurityElement.Escape(fullname),
                SecurityElement.Escape(sex_string),
                SecurityElement.Escape(phone),
                SecurityElement.Escape(text),
                SecurityElement.Escape(last_known_location),
                SecurityElement.Escape(Localization.Translate.Get("AppName")),
                entry_date,
                expiry_date);
        }
    }

    [XmlRoot("pfif")]
    public class PfifSearch
    {
        [XmlElement("person")]
        public List<Person> Persons { get; set; }

        public PfifSearch()
        {
            // The list starts empty, so a reply with no person elements gives an empty list rather
            // than null.
            Persons = new List<Person>();
        }
    }
}
