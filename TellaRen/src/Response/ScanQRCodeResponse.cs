/*
 * Reports whether a QR code was scanned and the message it held, which defaults to empty.
 */
using SharedCore.Response;

namespace TellaRen.Response
{
    public class ScanQRCodeResponse : AbstractResponse
    {
        public bool QRCodeScanned { get; set; }
        public string QRCodeMessage { get; set; } = string.Empty;

        public ScanQRCodeResponse() : base() { }
    }
}
