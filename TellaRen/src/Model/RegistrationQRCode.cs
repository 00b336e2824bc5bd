/*
 * Data shape for JSON read from a registration QR code. Each JsonProperty name matches its
 * property name, so renaming a property leaves the JSON key unchanged. All fields are plain
 * strings with no checks here.
 */
using System;
using Newtonsoft.Json;

namespace TellaRen.Model
{
    public class RegistrationQRCode
    {
        [JsonProperty("Version")]
        public string Version { get; set; }

        [JsonProperty("CustomerName")]
        public string CustomerName { get; set; }

        [JsonProperty("LicenseKey")]
        public string LicenseKey { get; set; }

        [JsonProperty("DeviceName")]
        public string DeviceName { get; set; }

        [JsonProperty("DevicePhonenumber")]
        public string DevicePhonenumber { get; set; }

        [JsonProperty("AssistedLivingBackendURL")]
        public string AssistedLivingBackendURL { get; set; }

        [JsonProperty("AssistedLivingAPIKey")]
        public string AssistedLivingAPIKey { get; set; }
    }
}
