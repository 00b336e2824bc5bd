/*
 * Takes the upgrade information from an earlier check and opens its DownloadURL through the native
 * store call; the response is empty. Missing information or a blank URL throws
 * MissingVitalInformation before anything is opened. VersionAvailable is not checked here, so
 * information saying there is no newer version still opens the store.
 */
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Response;

namespace SharedCore.Request
{
    /// <summary>
    /// Starts the update found by CheckApplicationSoftwareUpdateRequest by opening its download
    /// address in the store.
    /// </summary>
    public class UpdateApplicationSoftwareRequest : AbstractCoreRequest<UpdateApplicationSoftwareResponse, ISharedCore>
    {
        private const string DEBUG_TAG = "UpdateApplicationSoftwareRequest";

        public SoftwareUpgradeInformation SoftwareUpgradeInformation { get; set; }

        protected override async Task<UpdateApplicationSoftwareResponse> ProcessRequest()
        {
            // The null-conditional covers a null SoftwareUpgradeInformation, which
            // IsNullOrWhiteSpace then treats as a blank URL.
            if (string.IsNullOrWhiteSpace(SoftwareUpgradeInformation?.DownloadURL))
            {
                throw new SharedCoreException(SharedCoreErrorCode.MissingVitalInformation, "No download address for the update");
            }

            Logger.Info(DEBUG_TAG, $"Opening {SoftwareUpgradeInformation.DownloadURL} for version {SoftwareUpgradeInformation.Version}");
            await Core.NativeImplementations.OpenAppInStore(SoftwareUpgradeInformation.DownloadURL);
            return new UpdateApplicationSoftwareResponse();
        }
    }
}
