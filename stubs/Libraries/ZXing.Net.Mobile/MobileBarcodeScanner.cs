// Stands in for ZXing.Net.Mobile's MobileBarcodeScanner (ZXing.Mobile). This machine has no camera:
// what the camera sees is the picture file named by MobileBarcodeScanner.PictureFile (PNG, JPEG,
// BMP, GIF), which ZXing.Net decodes. Scan gives the barcode found in it, or null when no picture
// is set, the picture holds no barcode, or the scan is cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using StbImageSharp;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner : IMobileBarcodeScanner
    {
        TaskCompletionSource<Result> ongoingScan;

        /// <summary>
        /// The path of the picture in front of the camera; null for none.
        /// </summary>
        public static string PictureFile { get; set; }

        public string CancelButtonText { get; set; }

        public string FlashButtonText { get; set; }

        public Task<Result> Scan()
        {
            var scan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            ongoingScan = scan;
            var pictureFile = PictureFile;

            Task.Run(() =>
            {
                try
                {
                    scan.TrySetResult(Decode(pictureFile));
                }
                catch (Exception ex)
                {
                    scan.TrySetException(ex);
                }
            });

            return scan.Task;
        }

        public void Cancel()
        {
            ongoingScan?.TrySetResult(null);
        }

        static Result Decode(string pictureFile)
        {
            if (string.IsNullOrEmpty(pictureFile) || !File.Exists(pictureFile))
            {
                return null;
            }

            ImageResult picture;
            using (var stream = File.OpenRead(pictureFile))
            {
                picture = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
            }

            var reader = new BarcodeReaderGeneric();
            reader.Options.TryHarder = true;
            return reader.Decode(new RGBLuminanceSource(picture.Data, picture.Width, picture.Height, RGBLuminanceSource.BitmapFormat.RGBA32));
        }
    }
}
