/*
 * Assistance times for one resource, client, year and month; GetAssistanceTimesheetsItems maps
 * them one by one, and an absent key leaves the list empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.PersonalAssistance.Server.Objects;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Response
{
    internal class JSONTimesheetsItemsResponse
    {
        [JsonProperty(PropertyName = "AssistanceTimesheetItems")]
        public List<JSONAssistanceTime> AssistanceTimesheetItems { get; set; } = new List<JSONAssistanceTime>();
    }
}
