using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Request;
using SharedCore.Server.Interfaces;
using TellaRen.Response;
using Xamarin.Forms;

namespace TellaRen.Request
{
    /// <summary>
    /// Fetches the restricted app versions from the remote configuration, keeps them for the
    /// version check of the logins, and answers that check for the running version. Runs before
    /// init, so it keeps them in the app's preferences, not in the settings.
    /// </summary>
    public class UpdateAllowedSoftwareVersionsRequest : AbstractCoreRequest<AllowedSoftwareVersionsResponse, ISharedCore>
    {
        private const string DEBUG_TAG = "UpdateAllowedSoftwareVersionsRequest";

        protected override async Task<AllowedSoftwareVersionsResponse> ProcessRequest()
        {
            var remoteConfiguration = DependencyService.Get<IRemoteConfigurationService>();
            if (remoteConfiguration == null)
            {
                Logger.Warn(DEBUG_TAG, "No remote configuration, the restricted versions stay as they were");
            }
            else
            {
                RestrictedSoftwareVersions restrictedVersions = await remoteConfiguration.GetValue<RestrictedSoftwareVersions>(CheckAllowedSoftwareVersionsRequest.RESTRICTED_SOFTWARE_VERSIONS_KEY, true);
                if (restrictedVersions != null)
                {
                    Logger.Info(DEBUG_TAG, $"Deprecated version {restrictedVersions.DeprecatedVersion}, obsolete version {restrictedVersions.ObsoleteVersion}");
                    SharedEssentials.GetPreferences.Set(CheckAllowedSoftwareVersionsRequest.RESTRICTED_SOFTWARE_VERSIONS_KEY,
                        JsonConvert.SerializeObject(restrictedVersions), CheckAllowedSoftwareVersionsRequest.PREFERENCES_NAME);
                }
            }

            var checkRequest = new CheckAllowedSoftwareVersionsRequest();
            checkRequest.SetExecutingCore(Core);
            return await checkRequest.Process();
        }
    }
}
