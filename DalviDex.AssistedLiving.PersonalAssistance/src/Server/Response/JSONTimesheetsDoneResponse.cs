/*
 * Each list starts empty, and Newtonsoft leaves a property untouched when its key is absent from
 * the JSON. A key the server omits therefore gives GetTimesheetsDone an empty loop rather than a
 * null list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.PersonalAssistance.Server.Objects;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Response
{
    /// <summary>
    /// The signed and cosigned timesheets, one list per status.
    /// </summary>
    internal class JSONTimesheetsDoneResponse
    {
        [JsonProperty(PropertyName = "SignedTimesheets")]
        public List<JSONBaseTimesheet> SignedTimesheets { get; set; } = new List<JSONBaseTimesheet>();

        [JsonProperty(PropertyName = "CosignedTimesheets")]
        public List<JSONBaseTimesheet> CosignedTimesheets { get; set; } = new List<JSONBaseTimesheet>();
    }
}
