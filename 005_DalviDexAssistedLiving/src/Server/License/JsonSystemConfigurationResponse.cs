using Newtonsoft.Json;

namespace SharedCore.Server.License.Response
{
    /// <summary>
    /// The care backend a licence key belongs to: its URL, its API key and the customer's name.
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
