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
    /// Connection to the licence server (the ILicenseApi registered by the platform), which
    /// tells which system a licence key belongs to.
    /// </summary>
    public class LicenseServerConnector : AbstractServerConnection<ILicenseApi>
    {
        private const string DEBUG_TAG = "LicenseServerConnector";

        /// <summary>
        /// The system configuration resource, relative to the licence server the API talks to.
        /// </summary>
        private const string SYSTEM_CONFIGURATION_PATH = "/SystemConfiguration";

        public LicenseServerConnector() : base(DependencyService.Get<ILicenseApi>())
        {
        }

        /// <summary>
        /// Any answer but a system configuration fails the licence registration.
        /// </summary>
        public async Task<JsonSystemConfigurationResponse> GetSystemConfiguration(JsonSystemConfigurationRequest request)
        {
            if (ServerApi == null)
            {
                throw new SharedCoreException(SharedCoreErrorCode.LicenseRegistrationFailed, "No licence server API");
            }

            Logger.Info(DEBUG_TAG, "Asking the licence server for the system configuration");
            HttpResponseMessage response = await ServerApi.GetSystemConfiguration(SYSTEM_CONFIGURATION_PATH, JsonConvert.SerializeObject(request));
            if (!VerifyHTTPStatusCode(response.StatusCode))
            {
                throw new SharedCoreException(SharedCoreErrorCode.LicenseRegistrationFailed, $"The licence server answered HTTP {(int)response.StatusCode}");
            }

            JsonSystemConfigurationResponse configuration = JsonConvert.DeserializeObject<JsonSystemConfigurationResponse>(await response.Content.ReadAsStringAsync());
            if (string.IsNullOrWhiteSpace(configuration?.WebServiceUrl))
            {
                throw new SharedCoreException(SharedCoreErrorCode.LicenseRegistrationFailed, "The licence server gave no system configuration");
            }

            return configuration;
        }
    }
}
