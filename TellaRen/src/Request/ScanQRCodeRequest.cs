/*
 * Request that checks camera permission, runs one QR scan on the UI thread and wraps the text in a
 * response. ProcessRequest keeps the QRCode helper in a field so that Cancel, which can arrive
 * while the scan is awaited, can reach its scanner. Before ProcessRequest runs, the field is null
 * and Cancel only performs the base cancellation.
 */
using System;

using System.Threading.Tasks;
using TellaRen.Exceptions;
using TellaRen.Response;
using TellaRen.Device;
using SharedCore.Request;
using SharedCore.Device;
using Xamarin.Essentials;
using SharedCore.Logging;
using SharedResources.Resources;
using SharedCore.Helpers;

namespace TellaRen.Request
{
    public class ScanQRCodeRequest : AbstractRequest<ScanQRCodeResponse>
    {
        private readonly string DEBUG_TAG = "ScanQRCodeRequest";

        private QRCode qrCodeScanner;

        public override RequestDependency[] GetRequestDependencies()
        {
            return new RequestDependency[]
            {
                RequestDependency.UIThread
            };
        }

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // Runs after the base checks, so a failing base precondition stops the request before
            // any permission prompt.
            await DevicePermissions.CheckAndRequestPermissionAsync<Permissions.Camera>(false);
        }

        public override bool IsCancellable()
        {
            return true;
        }

        public override bool Cancel()
        {
            // Note that this does not cause a scan exception!
            if (base.Cancel())
            {
                Logger.Info(DEBUG_TAG, "Cancel QR-code session");
                // Null-conditional because the helper and its scanner exist only once
                // ProcessRequest has started ReadQR.
                qrCodeScanner?.Scanner?.Cancel();
                return true;
            }
            return false;
        }

        #region implemented abstract members of AbstractRequest

        protected override async Task<ScanQRCodeResponse> ProcessRequest()
        {
            qrCodeScanner = new QRCode();
            var message = await qrCodeScanner.ReadQR();
            Logger.Debug(DEBUG_TAG, $"QR-Code Scan returned result: {message.MaskWithStars()}");

            // A null or empty scan result gives QRCodeScanned false with an empty message rather
            // than an error.
            if (string.IsNullOrEmpty(message))
            {
                // In case of empty string - we return false anyways
                return new ScanQRCodeResponse
                {
                    QRCodeScanned = false,
                    QRCodeMessage = string.Empty
                };
            }
            return new ScanQRCodeResponse()
            {
                QRCodeScanned = true,
                QRCodeMessage = message
            };
        }

        #endregion implemented abstract members of AbstractRequest
    }
}
