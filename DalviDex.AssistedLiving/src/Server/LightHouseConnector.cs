using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SharedCore.Logging.Lighthouse;

namespace DalviDex.AssistedLiving.Server
{
    /// <summary>
    /// Uploads log lines to the Lighthouse log server whose URL comes with the app settings
    /// (UrlToLogServer). Each call posts one JSON body to that URL.
    /// </summary>
    public class LightHouseConnector : ILightHouseConnector
    {
        private HttpClient httpClient;
        private string serverUrl = string.Empty;

        public void Setup(HttpClientHandler httpClientHandler, string serverUrl, TimeSpan timeOut)
        {
            Cleanup();
            this.serverUrl = serverUrl;
            httpClient = new HttpClient(httpClientHandler) { Timeout = timeOut };
        }

        public Task<HttpResponseMessage> DoRequest(string jsonRequest)
        {
            if (httpClient == null)
            {
                throw new InvalidOperationException("LightHouseConnector is not set up");
            }

            return httpClient.PostAsync(serverUrl, new StringContent(jsonRequest, Encoding.UTF8, "application/json"));
        }

        public void Cleanup()
        {
            httpClient?.Dispose();
            httpClient = null;
        }
    }
}
