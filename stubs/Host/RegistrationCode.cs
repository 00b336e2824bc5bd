// Stands in for the registration QR code a care organisation hands out and for the user who holds
// it in front of the camera: the code (a picture written with ZXing.Net) carries a registration
// configuration for the local care backend, the app scans it (ScanQRCodeRequest, whose scanner
// reads MobileBarcodeScanner.PictureFile) and registers with it (PerformRegistrationPage).
using System.IO;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Response;
using DalviDexPIAndroid;
using DalviDexSharedUI.Pages;
using Newtonsoft.Json;
using SharedUI;
using StbImageWriteSharp;
using TellaRen.Request;
using TellaRen.Response;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

namespace Stubs.Host
{
    public static class RegistrationCode
    {
        /// <summary>
        /// Writes the QR code of a registration configuration (no licence key: the configuration
        /// names the backend itself) as a PNG picture.
        /// </summary>
        public static void Write(string pictureFile, string backendUrl, string customerName, string apiKey, string deviceName, string phoneNumber)
        {
            string configuration = JsonConvert.SerializeObject(new ScanRegistrationQRCodeResponse
            {
                Version = "1",
                CustomerName = customerName,
                DeviceName = deviceName,
                DevicePhonenumber = phoneNumber,
                AssistedLivingBackendURL = backendUrl,
                AssistedLivingAPIKey = apiKey,
            });
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions { Width = 400, Height = 400, Margin = 2 },
            };
            ZXing.Rendering.PixelData picture = writer.Write(configuration);
            using (var stream = File.Create(pictureFile))
            {
                new ImageWriter().WritePng(picture.Pixels, picture.Width, picture.Height, ColorComponents.RedGreenBlueAlpha, stream);
            }
        }

        /// <summary>
        /// The app scans the picture and registers with the configuration it holds; completes with
        /// the registration (its Token is the new core token) or fails with the registration's error.
        /// </summary>
        public static async Task<ApplicationRegistrationResponse> Scan(string pictureFile)
        {
            MobileBarcodeScanner.PictureFile = pictureFile;
            ScanQRCodeResponse scan = await ((SharedCore.Core)MainActivity.RenritoCore).ProcessRequest<ScanQRCodeRequest, ScanQRCodeResponse>(new ScanQRCodeRequest());
            if (!scan.QRCodeScanned)
            {
                throw new InvalidDataException($"No QR code found in {pictureFile}");
            }

            var registration = new TaskCompletionSource<ApplicationRegistrationResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
            var page = new PerformRegistrationPage(JsonConvert.DeserializeObject<ScanRegistrationQRCodeResponse>(scan.QRCodeMessage));
            page.RegistrationCompleted += (sender, response) => registration.TrySetResult(response);
            page.RegistrationFailed += (sender, error) => registration.TrySetException(error);
            await Device.InvokeOnMainThreadAsync(() => SharedAppUI.Current.NavigationService.PushPopupAsync(page));
            return await registration.Task;
        }
    }
}
