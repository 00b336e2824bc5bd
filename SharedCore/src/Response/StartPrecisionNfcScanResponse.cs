using SharedCore.Nfc;

namespace SharedCore.Response
{
    public class StartPrecisionNfcScanResponse : AbstractResponse
    {
        public StartPrecisionNfcScanResponse() : base()
        {
        }

        /// <summary>
        /// Null when the scan was cancelled.
        /// </summary>
        public NativeNfcTag NfcScannedTag { get; set; }
    }
}
