using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SharedCore.Server;
using SharedCore.Server.License;

namespace DalviDex.AssistedLiving.Server
{
    /// <summary>
    /// HTTP client of the licence server, for SharedCore's LicenseServerConnector. The server
    /// address is given when the API is registered with the DependencyService; each call adds its
    /// path to it.
    /// </summary>
    public class LicenseApi : ILicenseApi
    {
        private const string HEADER_USER_AGENT = "User-Agent";

        private readonly RestClient restClient;
        private readonly string serverUrl;

        public string UserAgent { get; set; } = string.Empty;

        public LicenseApi(string serverUrl)
        {
            this.serverUrl = serverUrl;
            restClient = new RestClient(false);
        }

        public Task<HttpResponseMessage> GetHeartbeat()
        {
            return restClient.DoRequest(serverUrl + "/Heartbeat", HttpMethod.Get, string.Empty, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> GetSystemConfiguration(string url, string jsonRequest)
        {
            return restClient.DoRequest(serverUrl + url, HttpMethod.Post, jsonRequest, string.Empty, GetHeaders());
        }

        private List<KeyValuePair<string, string>> GetHeaders()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(HEADER_USER_AGENT, UserAgent),
            };
        }
    }
}
