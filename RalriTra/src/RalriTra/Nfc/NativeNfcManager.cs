using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Nfc;
using Android.Nfc.Tech;
using Plugin.CurrentActivity;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Nfc;

namespace RalriTra.Nfc
{
    /// <summary>
    /// The phone's NFC reader. A scan puts the NFC adapter in reader mode for the activity in front
    /// until a tag is read (TagScanned, with its id and the text of its NDEF text record) or the scan
    /// is cancelled.
    /// </summary>
    public class NativeNfcManager : Java.Lang.Object, INativeNfcManager, NfcAdapter.IReaderCallback
    {
        private const string DEBUG_TAG = "NativeNfcManager";

        private Activity scanActivity;

        public bool SupportsBackgroundNFCScan => false;

        public bool IsAvailable => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureNfc);

        public bool IsEnabled => NfcAdapter.GetDefaultAdapter(Application.Context)?.IsEnabled ?? false;

        public event EventHandler<SharedCoreException> ScanAborted;
        public event EventHandler<NativeNfcTag> TagScanned;

        public Task<bool> ScanAsync()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            if (activity == null)
            {
                Logger.Warn(DEBUG_TAG, "NFC scan requested, but no activity is in front");
                return Task.FromResult(false);
            }

            Logger.Info(DEBUG_TAG, "NFC scan started");
            scanActivity = activity;
            NfcAdapter.GetDefaultAdapter(activity).EnableReaderMode(activity, this, NfcReaderFlags.NfcA | NfcReaderFlags.NfcB | NfcReaderFlags.NfcF | NfcReaderFlags.NfcV, null);
            return Task.FromResult(true);
        }

        public bool CancelAsync()
        {
            var activity = Interlocked.Exchange(ref scanActivity, null);
            if (activity == null)
            {
                return false;
            }

            Logger.Info(DEBUG_TAG, "NFC scan ended");
            NfcAdapter.GetDefaultAdapter(activity).DisableReaderMode(activity);
            return true;
        }

        public void OnTagDiscovered(Tag tag)
        {
            var scannedTag = new NativeNfcTag { Id = BitConverter.ToString(tag.GetId()).Replace("-", string.Empty) };
            var record = tag.GetTechList().Contains(NfcTechs.Ndef)
                ? Ndef.Get(tag).CachedNdefMessage?.GetRecords().FirstOrDefault(candidate => candidate.Tnf == NdefRecord.TnfWellKnown && candidate.GetTypeInfo().SequenceEqual(NdefRecord.RtdText))
                : null;
            if (record != null)
            {
                // A text record: a status byte (bit 7: UTF-16, bits 0-5: length of the language
                // code), the language code, then the text.
                var payload = record.GetPayload();
                var textStart = 1 + (payload[0] & 0x3F);
                scannedTag.Rtd = ((payload[0] & 0x80) == 0 ? Encoding.UTF8 : Encoding.BigEndianUnicode).GetString(payload, textStart, payload.Length - textStart);
            }

            Logger.Info(DEBUG_TAG, $"NFC tag read (text record: {record != null})");
            CancelAsync();
            TagScanned?.Invoke(this, scannedTag);
        }
    }
}
