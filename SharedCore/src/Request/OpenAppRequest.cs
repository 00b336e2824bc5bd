using System;
using System.Threading.Tasks;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Response;

namespace SharedCore.Request
{
    /// <summary>
    /// Opens a URI with the app of the device that handles it (another app or the browser).
    /// </summary>
    public class OpenAppRequest : AbstractNativeResourcesRequest
    {
        private const string DEBUG_TAG = "OpenAppRequest";

        public string Uri { get; set; } = string.Empty;

        /// <summary>
        /// A URI that cannot be opened is answered with URLOpenedSuccessfully false.
        /// </summary>
        protected override async Task<NativeResourcesResponse> ProcessRequest()
        {
            try
            {
                await SharedEssentials.GetLauncher.OpenAsync(new Uri(Uri));
                return new NativeResourcesResponse { URLOpenedSuccessfully = true };
            }
            catch (Exception ex)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to open {Uri}: {ex.Message}", ex);
                return new NativeResourcesResponse { URLOpenedSuccessfully = false };
            }
        }
    }
}
