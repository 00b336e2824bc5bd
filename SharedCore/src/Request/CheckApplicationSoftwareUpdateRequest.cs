/*
 * Finds out where the app was installed from and gets the platform store service. It runs only
 * when both point at a supported store and the device is online, then compares the store's version
 * with the running one. The response always carries the store address and both versions, so
 * UpdateApplicationSoftwareRequest can later take its DownloadURL from it. Release notes are
 * fetched only when the store has a higher version.
 */
using System.Threading.Tasks;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Response;
using Xamarin.Forms;

namespace SharedCore.Request
{
    /// <summary>
    /// Asks the store the app was installed from for its newest version and compares it with the
    /// running one.
    /// </summary>
    public class CheckApplicationSoftwareUpdateRequest : AbstractCoreRequest<CheckApplicationSoftwareUpdateResponse, ISharedCore>
    {
        private const string DEBUG_TAG = "CheckApplicationSoftwareUpdateRequest";

        protected override async Task<CheckApplicationSoftwareUpdateResponse> ProcessRequest()
        {
            InstallationSourceType installationSource = Core.NativeImplementations.GetInstallationSourceType();
            IStoreInformation storeInformation = DependencyService.Get<IStoreInformation>();
            // Both cases throw the same error: a missing store service, or an install from any
            // source other than the two stores.
            if (storeInformation == null || (installationSource != InstallationSourceType.GooglePlay && installationSource != InstallationSourceType.AppleAppStore))
            {
                Logger.Info(DEBUG_TAG, $"No store to ask for updates, installed from {installationSource}");
                throw new SharedCoreException(SharedCoreErrorCode.NotSupportedOnThisPlatform);
            }

            // This is checked after the store test, so an unsupported install reports
            // NotSupportedOnThisPlatform even when offline.
            if (!Core.ConnectionStatus.HasInternetConnection)
            {
                throw new SharedCoreException(SharedCoreErrorCode.NoServiceAvailable);
            }

            SoftwareVersion currentVersion = SoftwareVersion.Build(Core.AppVersion);
            SoftwareVersion storeVersion = await storeInformation.GetStoreVersion();
            // Only a strictly higher store version counts; an equal version gives false.
            bool versionAvailable = storeVersion.IsHigher(currentVersion);
            Logger.Info(DEBUG_TAG, $"Store version {storeVersion}, running {currentVersion}, newer: {versionAvailable}");

            // The awaits inside this initializer run in order: the store URL first, then the
            // release notes, which are read only when versionAvailable is true and are otherwise
            // an empty string.
            return new CheckApplicationSoftwareUpdateResponse
            {
                UpgradeInformation = new SoftwareUpgradeInformation
                {
                    VersionAvailable = versionAvailable,
                    UpdateType = installationSource,
                    DownloadURL = await storeInformation.GetStoreUrl(),
                    CurrentVersion = currentVersion,
                    Version = storeVersion,
                    AvailableVersionReleaseNotes = versionAvailable ? await storeInformation.GetStoreReleaseNotes() : string.Empty
                }
            };
        }
    }
}
