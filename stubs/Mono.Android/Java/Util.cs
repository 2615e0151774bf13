// Stand-in for Java.Util of Mono.Android: Locale, as the text-to-speech service passes it.
namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }
        public string Country { get; }
    }
}
