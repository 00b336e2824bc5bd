/*
 * Carries the JSON body sent when a workshift starts: the device, organisation, planned workshift
 * and resource it concerns, plus its start time.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
    /// <summary>
    /// Body of a workshift start. Times are ISO 8601 UTC strings.
    /// </summary>
    internal class JSONStartWorkshiftRequest
    {
        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; } = string.Empty;
        [JsonProperty("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;
        /// <summary>
        /// The key keeps the capital S in PlannedWorkShiftId; editing the attribute changes what
        /// the server receives.
        /// </summary>
        [JsonProperty("PlannedWorkShiftId")]
        public string PlannedWorkShiftId { get; set; } = string.Empty;
        [JsonProperty("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;
        [JsonProperty("StartTime")]
        public string StartTime { get; set; } = string.Empty;
    }
}
