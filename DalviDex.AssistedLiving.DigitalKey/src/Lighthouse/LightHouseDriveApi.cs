/*
 * Wraps a REST client for the firmware drive server. Setup stores the base URL, and each fetch
 * sends a GET to that URL with an apikey header, returning the raw HttpResponseMessage for the
 * caller to check and parse.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SharedCore.Server.Interfaces;
using Xamarin.Forms;

namespace DalviDex.AssistedLiving.DigitalKey.Lighthouse
{
    public class LightHouseDriveApi : ILightHouseDriveApi
    {
        private const string APIKEY = "<API_KEY>";

        private readonly SharedCore.Server.RestClient restClient;
        /// <summary>
        /// Stays empty until Setup is called, so Setup must run before either fetch method.
        /// </summary>
        private string serverUrl = string.Empty;

        public string UserAgent { get; set; } = string.Format("Doorkeep-App/1.0; ({0})", Device.RuntimePlatform);

        public LightHouseDriveApi()
        {
            this.restClient = new SharedCore.Server.RestClient(false);
        }

        public void Setup(string serverUrl)
        {
            this.serverUrl = serverUrl;
        }

        /// <summary>
        /// Builds a fresh one-entry header list for each request, carrying the APIKEY constant
        /// under the name apikey.
        /// </summary>
        private List<KeyValuePair<string, string>> GetHeaders()
        {
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("apikey", APIKEY)
            };

            return headers;
        }

        public Task<HttpResponseMessage> GetFirmwareFile(string firmwareFileId)
        {
            // A file id such as abc becomes the path /abc.
            string urlPath = string.Format("/{0}", firmwareFileId);
            return this.restClient.DoRequest(this.serverUrl, HttpMethod.Get, string.Empty, urlPath, GetHeaders(), true, 60, false);
        }

        public Task<HttpResponseMessage> GetFirmwareList(string parameters)
        {
            // The parameters string is passed unchanged as the path, so it must already hold the
            // full query text.
            return this.restClient.DoRequest(this.serverUrl, HttpMethod.Get, string.Empty, parameters, GetHeaders(), true, 60, false);
        }

        public Task<HttpResponseMessage> GetHeartbeat()
        {
            return Task.FromResult<HttpResponseMessage>(new HttpResponseMessage());
        }
    }
}
