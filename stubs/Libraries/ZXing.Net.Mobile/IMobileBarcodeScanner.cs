// Stands in for ZXing.Net.Mobile's IMobileBarcodeScanner (ZXing.Mobile): the camera scanner that
// reads one barcode, or gives null when the scan is cancelled.
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public interface IMobileBarcodeScanner
    {
        string CancelButtonText { get; set; }

        string FlashButtonText { get; set; }

        Task<Result> Scan();

        void Cancel();
    }
}
