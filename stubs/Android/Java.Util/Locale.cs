// Stands in for the Android API (Mono.Android): Java.Util.Locale.Default, the phone's language and
// region (Stubs.Android.Phone.Locale, Java's form "sv_SE").
namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public static Locale Default
        {
            get
            {
                var parts = (global::Stubs.Android.Phone.Locale ?? string.Empty).Split('_');
                return new Locale(parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[1].ToUpperInvariant() : string.Empty);
            }
        }

        public string Language { get; }

        public string Country { get; }

        public override string ToString()
        {
            return Country.Length == 0 ? Language : Language + "_" + Country;
        }
    }
}
