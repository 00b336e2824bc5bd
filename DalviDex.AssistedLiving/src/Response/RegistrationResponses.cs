/*
 * Holds the results of application registration, of opening the documentation link, and of
 * scanning a registration QR code. The scan result is bound through Newtonsoft attributes.
 */
using System;
using Newtonsoft.Json;
using SharedCore.Response;

namespace DalviDex.AssistedLiving.Response
{
    public class ApplicationRegistrationResponse : AbstractResponse
    {
        /// <summary>
        /// Only code inside this assembly can set this flag.
        /// </summary>
        public bool IdentifierChanged { get; internal set; }

        public string Token { get; set; } = String.Empty;
    }


    public class OpenPulsenDocumentationResponse : AbstractResponse
    {
    }

    public class ScanRegistrationQRCodeResponse : AbstractResponse
    {
        /// <summary>
        /// The JSON keys are fixed by these attributes, so renaming a C# property keeps the wire
        /// name; a key missing from the JSON leaves the empty-string default.
        /// </summary>
        [JsonProperty ("Version")]
        public string Version { get; set; } = string.Empty;

        [JsonProperty("CustomerName")]
        public string CustomerName { get; set; } = string.Empty;

        [JsonProperty("LicenseKey")]
        public string LicenseKey { get; set; } = string.Empty;

        [JsonProperty("DeviceName")]
        public string DeviceName { get; set; } = string.Empty;

        [JsonProperty("DevicePhonenumber")]
        public string DevicePhonenumber { get; set; } = string.Empty;

        [JsonProperty("AssistedLivingBackendURL")]
        public string AssistedLivingBackendURL { get; set; } = string.Empty;

        [JsonProperty("AssistedLivingAPIKey")]
        public string AssistedLivingAPIKey { get; set; } = string.Empty;
    }
}
