using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Server.License.Request;
using SharedCore.Server.License.Response;
using Xamarin.Forms;

namespace SharedCore.Server.License
{
    /// <summary>
    /// Asks the licence server which care backend a licence key belongs to. Any refusal or
    /// unreadable answer fails the registration.
    /// </summary>
    public class LicenseServerConnector
    {
        private const string DEBUG_TAG = "LicenseServerConnector";

        internal const string SYSTEM_CONFIGURATION_PATH = "/License/V1/SystemConfiguration";

        public async Task<JsonSystemConfigurationResponse> GetSystemConfiguration(JsonSystemConfigurationRequest request)
        {
            ILicenseApi licenseApi = DependencyService.Get<ILicenseApi>();

            if (licenseApi == null)
            {
                Logger.Warn(DEBUG_TAG, "No licence server API is registered");
                throw new SharedCoreException(SharedCoreErrorCode.LicenseRegistrationFailed);
            }

            Logger.Info(DEBUG_TAG, $"Requesting system configuration for identifier {request.Identifier}");

            HttpResponseMessage response = await licenseApi.GetSystemConfiguration(SYSTEM_CONFIGURATION_PATH, JsonConvert.SerializeObject(request));

            if (!response.IsSuccessStatusCode)
            {
                Logger.Warn(DEBUG_TAG, $"Licence server refused the licence key, HttpError: {response.StatusCode}");
                throw new SharedCoreException(SharedCoreErrorCode.LicenseRegistrationFailed);
            }

            JsonSystemConfigurationResponse configuration = JsonConvert.DeserializeObject<JsonSystemConfigurationResponse>(await response.Content.ReadAsStringAsync());

            if (configuration == null || string.IsNullOrWhiteSpace(configuration.WebServiceUrl))
            {
                Logger.Warn(DEBUG_TAG, "Licence server sent no system configuration");
                throw new SharedCoreException(SharedCoreErrorCode.LicenseRegistrationFailed);
            }

            return configuration;
        }
    }
}
