using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
    /// <summary>
    /// Body of a workshift end.
    /// </summary>
    internal class JSONEndWorkshiftRequest
    {
        [JsonProperty("EndTime")]
        public string EndTime { get; set; } = string.Empty;
    }
}
