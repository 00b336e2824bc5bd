// Stands in for the Android API (Mono.Android): Android.Net.Uri (kept as its text, as Android's
// opaque and hierarchical URIs print) and WifiMode.
namespace Android.Net
{
    public enum WifiMode
    {
        FullHighPerf = 3
    }

    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
