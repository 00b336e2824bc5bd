/*
 * Full-screen page without a navigation bar or back button that logs each scan result with the
 * code masked and then passes it on to QRCodeScannedEvent subscribers.
 */
namespace SharedUI.Pages
{
    using SharedCore.Helpers;
    using SharedCore.Logging;
    using Xamarin.Forms;

    public class QRScannerPage : ContentPage
    {
        public delegate void QrCodeScanned(QrScanResult qrCode);

        public event QrCodeScanned QRCodeScannedEvent;

        public string CancelButtonText { get; internal set; }

        private readonly string DEBUG_TAG = "QRScannerPage";

        public QRScannerPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            this.CancelButtonText = SharedResources.Resources.SharedResource.ButtonCancel;
        }

        public void Page_QrCodeScannedEvent(QrScanResult qrCode)
        {
            Logger.Debug(DEBUG_TAG, $"QR-Code Scanned, Data: {qrCode.ScannedCode.MaskWithStars()}");
            // With no subscribers, the result is dropped.
            this.QRCodeScannedEvent?.Invoke(qrCode);
        }
    }

    public class QrScanResult
    {
        public bool HasScannedCode { get; set; }

        /// <summary>
        /// Defaults to empty, so a result created without a code still passes a non-null string to
        /// MaskWithStars.
        /// </summary>
        public string ScannedCode { get; set; } = string.Empty;
    }
}
