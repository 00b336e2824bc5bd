// Stands in for the Android API (Mono.Android): Android.Nfc.Tech.Ndef, the NDEF technology of a tag
// and the NDEF message read from it when it was found.
using System.Linq;

namespace Android.Nfc.Tech
{
    public sealed class Ndef : Java.Lang.Object
    {
        Ndef(NdefMessage cachedNdefMessage)
        {
            CachedNdefMessage = cachedNdefMessage;
        }

        public NdefMessage CachedNdefMessage { get; }

        /// <summary>
        /// Null when the tag has no NDEF technology.
        /// </summary>
        public static Ndef Get(Tag tag)
        {
            return tag.GetTechList().Contains("android.nfc.tech.Ndef") ? new Ndef(tag.NdefMessage) : null;
        }
    }
}
