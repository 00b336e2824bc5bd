/*
 * Carries the JSON body sent when a client activity starts: the client, organisation and planned
 * activity it belongs to, the receipt of the device used, and the start times.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
    /// <summary>
    /// Body of a client activity start; only the receipt field of the receipt type used is set.
    /// </summary>
    internal class JSONStartClientActivityRequest
    {
        [JsonProperty("ClientId")]
        public string ClientId { get; set; } = string.Empty;
        [JsonProperty("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;
        [JsonProperty("PlannedActivityId")]
        public string PlannedActivityId { get; set; } = string.Empty;
        /// <summary>
        /// The receipt fields have no initial value, so those left unset are serialised as null,
        /// while the other fields default to empty strings.
        /// </summary>
        [JsonProperty("LockId")]
        public string LockId { get; set; }
        [JsonProperty("NFCTag")]
        public string NFCTag { get; set; }
        [JsonProperty("QRCode")]
        public string QRCode { get; set; }
        [JsonProperty("BluetoothTag")]
        public string BluetoothTag { get; set; }
        [JsonProperty("StartTime")]
        public string StartTime { get; set; } = string.Empty;
        [JsonProperty("StartedAt")]
        public string StartedAt { get; set; } = string.Empty;
    }
}
