using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Request;
using TellaRen.Response;

namespace TellaRen.Request
{
    /// <summary>
    /// Compares the app version with the restricted versions last fetched by
    /// UpdateAllowedSoftwareVersionsRequest: a version up to and including the obsolete one is
    /// obsolete, one up to and including the deprecated one is deprecated. Nothing fetched yet
    /// restricts nothing.
    /// </summary>
    public class CheckAllowedSoftwareVersionsRequest : AbstractCoreRequest<AllowedSoftwareVersionsResponse, ISharedCore>
    {
        private const string DEBUG_TAG = "CheckAllowedSoftwareVersionsRequest";

        internal const string PREFERENCES_NAME = "TellaRenStorage";
        internal const string RESTRICTED_SOFTWARE_VERSIONS_KEY = "RestrictedSoftwareVersions";

        protected override Task<AllowedSoftwareVersionsResponse> ProcessRequest()
        {
            var response = new AllowedSoftwareVersionsResponse();

            string storedVersions = SharedEssentials.GetPreferences.Get(RESTRICTED_SOFTWARE_VERSIONS_KEY, string.Empty, PREFERENCES_NAME);
            RestrictedSoftwareVersions restrictedVersions = string.IsNullOrEmpty(storedVersions) ? null : JsonConvert.DeserializeObject<RestrictedSoftwareVersions>(storedVersions);
            SoftwareVersion appVersion = SoftwareVersion.Build(Core.AppVersion);

            if (restrictedVersions != null && appVersion.IsValid)
            {
                response.HasObsoleteVersion = restrictedVersions.ObsoleteVersion.IsValid && !appVersion.IsHigher(restrictedVersions.ObsoleteVersion);
                response.HasDeprecatedVersion = restrictedVersions.DeprecatedVersion.IsValid && !appVersion.IsHigher(restrictedVersions.DeprecatedVersion);
            }

            Logger.Info(DEBUG_TAG, $"App version {Core.AppVersion}: obsolete {response.HasObsoleteVersion}, deprecated {response.HasDeprecatedVersion}");

            return Task.FromResult(response);
        }
    }
}
