using Newtonsoft.Json;

namespace SharedCore.Server.License.Request
{
    /// <summary>
    /// What the licence server is told about the phone that activates a licence key.
    /// </summary>
    public class JsonSystemConfigurationRequest
    {
        [JsonProperty("LicenseKey")]
        public string LicenseKey { get; set; } = string.Empty;

        [JsonProperty("Name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("Phonenumber")]
        public string Phonenumber { get; set; } = string.Empty;

        [JsonProperty("AppVersion")]
        public string AppVersion { get; set; } = string.Empty;

        [JsonProperty("Identifier")]
        public string Identifier { get; set; } = string.Empty;

        [JsonProperty("BluetoothAddress")]
        public string BluetoothAddress { get; set; } = string.Empty;
    }
}
