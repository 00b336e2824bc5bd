using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Objects
{
    /// <summary>
    /// One timesheet with its items, as the server answers for a single timesheet.
    /// </summary>
    public class JSONTimesheet : JSONBaseTimesheet
    {
        [JsonProperty(PropertyName = "AssistanceTimesheetItems")]
        public List<JSONAssistanceTime> AssistanceTimesheetItems { get; set; } = new List<JSONAssistanceTime>();
    }
}
