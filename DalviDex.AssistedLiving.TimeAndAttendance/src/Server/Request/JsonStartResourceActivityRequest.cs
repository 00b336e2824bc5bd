/*
 * Carries the JSON body sent when a resource activity starts: its organisation, planned activity
 * and start times, all as strings that start empty.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
    /// <summary>
    /// Body of a resource activity start.
    /// </summary>
    internal class JsonStartResourceActivityRequest
    {
        [JsonProperty("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;
        [JsonProperty("PlannedActivityId")]
        public string PlannedActivityId { get; set; } = string.Empty;
        /// <summary>
        /// No receipt fields exist here, unlike the client activity start body.
        /// </summary>
        [JsonProperty("StartTime")]
        public string StartTime { get; set; } = string.Empty;
        [JsonProperty("StartedAt")]
        public string StartedAt { get; set; } = string.Empty;
    }
}
