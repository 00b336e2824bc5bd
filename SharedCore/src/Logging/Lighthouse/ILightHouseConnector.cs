/*
 * Setup takes the HTTP handler, server URL and timeout. DoRequest sends a JSON string and returns
 * the raw HTTP response, and Cleanup tears the connector down.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace SharedCore.Logging.Lighthouse
{
    public interface ILightHouseConnector
    {
        Task<HttpResponseMessage> DoRequest(string jsonRequest);
        void Setup(HttpClientHandler httpClientHandler, string serverUrl, TimeSpan timeOut);
        void Cleanup();
    }
}
