/*
 * Runs one camera barcode scan through the scanner service registered with DependencyService and
 * returns the decoded text. ReadQR fetches the scanner anew on each call and stores it in Scanner,
 * so another object can reach the scan in progress through that property.
 */
using System;
using System.Threading.Tasks;
using ZXing.Mobile;
using SharedCore.Logging;
using SharedCore.Helpers;
using Xamarin.Forms;
using SharedResources.Resources;

namespace TellaRen.Device
{
    public class QRCode
    {
        public IMobileBarcodeScanner Scanner
        {
            get;
			set;
        }
        private readonly string DEBUG_TAG = nameof(QRCode);

        public QRCode()
        {
        }

        public async Task<string> ReadQR()
        {
            Scanner = DependencyService.Get<IMobileBarcodeScanner>();

            Scanner.CancelButtonText = SharedResource.TextCancel;
            Scanner.FlashButtonText = SharedResource.TextFlash;

            Logger.Debug(DEBUG_TAG, $"Starting QR-Code scan");

            // When Scan yields null, the log shows NULL and ReadQR returns null rather than
            // throwing.
            var result = await Scanner.Scan();
            Logger.Debug(DEBUG_TAG, $"QR-Code scan completed. Result is: {result?.ToString()?.MaskWithStars() ?? "NULL"}");
            return result?.Text; 
        }


    }
}
