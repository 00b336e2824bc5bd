using Newtonsoft.Json;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
    /// <summary>
    /// Body of a resource activity end; PerformedTask is left null when the activity has no task.
    /// </summary>
    internal class JsonEndResourceActivityRequest
    {
        [JsonProperty("EndTime")]
        public string EndTime { get; set; } = string.Empty;
        [JsonProperty("EndedAt")]
        public string EndedAt { get; set; } = string.Empty;
        [JsonProperty("PerformedTask")]
        public JsonPerformedResourceTask PerformedTask { get; set; }
    }
}
