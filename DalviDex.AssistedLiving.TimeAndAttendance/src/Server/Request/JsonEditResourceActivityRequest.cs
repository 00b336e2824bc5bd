using Newtonsoft.Json;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
    /// <summary>
    /// Body of an edit of an ended resource activity; PerformedTask is left null when the activity has no task.
    /// </summary>
    internal class JsonEditResourceActivityRequest
    {
        [JsonProperty("StartTime")]
        public string StartTime { get; set; } = string.Empty;
        [JsonProperty("EndTime")]
        public string EndTime { get; set; } = string.Empty;
        [JsonProperty("EditedAt")]
        public string EditedAt { get; set; } = string.Empty;
        [JsonProperty("PerformedTask")]
        public JsonPerformedResourceTask PerformedTask { get; set; }
    }
}
