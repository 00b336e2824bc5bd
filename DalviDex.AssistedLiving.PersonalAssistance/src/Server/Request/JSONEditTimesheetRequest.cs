/*
 * Edit body holding just the mapped assistance times; EditTimesheet passes the timesheet's
 * ObjectId separately to the API call.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.PersonalAssistance.Server.Objects;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Request
{
    internal class JSONEditTimesheetRequest
    {
        [JsonProperty(PropertyName = "AssistanceTimesheetItems")]
        public List<JSONAssistanceTime> AssistanceTimesheetItems { get; set; } = new List<JSONAssistanceTime>();
    }
}
