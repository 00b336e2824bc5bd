using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Nfc;

namespace RalriTra.Nfc
{
    /// <summary>
    /// The phone's NFC reader. This phone declares no NFC feature, so NFC is reported as not
    /// available and a scan ends at once with NFCNotAvailable.
    /// </summary>
    public class NativeNfcManager : INativeNfcManager
    {
        private const string DEBUG_TAG = "NativeNfcManager";

        public bool SupportsBackgroundNFCScan => false;

        public bool IsAvailable => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureNfc);

        public bool IsEnabled => false;

        public event EventHandler<SharedCoreException> ScanAborted;
        public event EventHandler<NativeNfcTag> TagScanned;

        public Task<bool> ScanAsync()
        {
            Logger.Warn(DEBUG_TAG, $"NFC scan requested, but the phone has no NFC reader (NFC feature declared: {IsAvailable})");
            ScanAborted?.Invoke(this, new SharedCoreException(SharedCoreErrorCode.NFCNotAvailable));
            return Task.FromResult(false);
        }

        public bool CancelAsync()
        {
            return false;
        }
    }
}
