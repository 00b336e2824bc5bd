using System;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Notifications.MessageContent
{
    /// <summary>
    /// Push content telling that a planned workshift was changed on the server.
    /// </summary>
    public class JsonPlannedWorkshiftUpdatedMessage
    {
        [JsonProperty("PlannedWorkshiftId")]
        public Guid PlannedWorkshiftId { get; set; }
    }
}
