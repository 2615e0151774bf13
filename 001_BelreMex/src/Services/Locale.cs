/*
 * An immutable locale record: language, country, display name and identifier are set once in the
 * constructor and can only be read after that.
 */
namespace BelreMex.Services
{
    public class Locale
    {
        public string Language { get; }

        public string Country { get; }

        public string Name { get; }

        public string Id { get; }

        public Locale(string language, string country, string name, string id)
        {
            Language = language;
            Country = country;
            Name = name;
            Id = id;
        }
    }
}
