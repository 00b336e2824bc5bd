/*
 * Polling body for SignTimesheetStatus, pairing the resource with the session id from
 * SignTimesheetMobileBankID; the timesheet id is passed separately.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Request
{
    internal class JSONTimesheetSignStatusRequest
    {
        [JsonProperty(PropertyName = "ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "SessionId")]
        public string SessionId { get; set; } = string.Empty;
    }
}
