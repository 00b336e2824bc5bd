/*
 * Body that CreateTimesheet serializes to create a timesheet: resource, client, year, month and
 * each assistance time in JSON form. The item list starts empty, so a timesheet without times
 * sends an empty array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.PersonalAssistance.Server.Objects;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Request
{
    internal class JSONCreateTimesheetRequest
    {
        [JsonProperty(PropertyName = "ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "ClientId")]
        public string ClientId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "Year")]
        public int Year { get; set; }

        [JsonProperty(PropertyName = "Month")]
        public int Month { get; set; }

        [JsonProperty(PropertyName = "AssistanceTimesheetItems")]
        public List<JSONAssistanceTime> AssistanceTimesheetItems { get; set; } = new List<JSONAssistanceTime>();
    }
}
