// Stands in for the Android API (Mono.Android): Android.Nfc.NfcAdapter, the phone's NFC reader (on
// while Stubs.Android.Phone.NfcEnabled), in reader mode. It has no radio: a tag held to the phone
// (Stubs.Android.Phone.HoldNfcTag, an NFC-A tag) reaches the callback of the activity that has the
// reader in reader mode polling NFC-A; otherwise no app on this phone takes it.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Nfc
{
    [Flags]
    public enum NfcReaderFlags
    {
        NfcA = 0x1,
        NfcB = 0x2,
        NfcF = 0x4,
        NfcV = 0x8
    }

    public sealed class NfcAdapter : Java.Lang.Object
    {
        static readonly NfcAdapter adapter = new NfcAdapter();

        Activity readerActivity;
        IReaderCallback readerCallback;
        NfcReaderFlags readerFlags;

        NfcAdapter()
        {
        }

        public interface IReaderCallback
        {
            void OnTagDiscovered(Tag tag);
        }

        public static NfcAdapter GetDefaultAdapter(Context context)
        {
            return adapter;
        }

        public bool IsEnabled => global::Stubs.Android.Phone.NfcEnabled;

        public void EnableReaderMode(Activity activity, IReaderCallback callback, NfcReaderFlags flags, Bundle extras)
        {
            lock (this)
            {
                readerActivity = activity;
                readerCallback = callback;
                readerFlags = flags;
            }
        }

        public void DisableReaderMode(Activity activity)
        {
            lock (this)
            {
                if (readerActivity == activity)
                {
                    readerActivity = null;
                    readerCallback = null;
                }
            }
        }

        /// <summary>
        /// An NFC-A tag with the id and an NDEF message of one text record comes into the field;
        /// false when no app read it.
        /// </summary>
        internal static bool Hold(byte[] id, string text)
        {
            IReaderCallback callback;
            lock (adapter)
            {
                callback = adapter.IsEnabled && adapter.readerFlags.HasFlag(NfcReaderFlags.NfcA) ? adapter.readerCallback : null;
            }
            callback?.OnTagDiscovered(new Tag(id, new[] { "android.nfc.tech.NfcA", "android.nfc.tech.Ndef" }, new NdefMessage(NdefRecord.CreateTextRecord("en", text))));
            return callback != null;
        }
    }
}
