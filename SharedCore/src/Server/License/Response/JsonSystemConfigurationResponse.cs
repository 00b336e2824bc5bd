using Newtonsoft.Json;

namespace SharedCore.Server.License.Response
{
    /// <summary>
    /// The system a licence key belongs to: its backend address and API key, and the customer.
    /// </summary>
    public class JsonSystemConfigurationResponse
    {
        [JsonProperty("APIKey")]
        public string APIKey { get; set; } = string.Empty;

        [JsonProperty("WebServiceUrl")]
        public string WebServiceUrl { get; set; } = string.Empty;

        [JsonProperty("CustomerName")]
        public string CustomerName { get; set; } = string.Empty;
    }
}
