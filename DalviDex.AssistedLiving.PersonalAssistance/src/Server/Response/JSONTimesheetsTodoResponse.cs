/*
 * GetTimesheetsTodo walks these four lists, awaiting first and unsigned last, and gives each item
 * the status of its list. Each list starts empty, so a key the server leaves out yields no items
 * instead of a null list to iterate.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.PersonalAssistance.Server.Objects;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Response
{
    /// <summary>
    /// The timesheets still to be done, one list per status.
    /// </summary>
    internal class JSONTimesheetsTodoResponse
    {
        [JsonProperty(PropertyName = "AwaitingTimesheets")]
        public List<JSONBaseTimesheet> AwaitingTimesheets { get; set; } = new List<JSONBaseTimesheet>();

        [JsonProperty(PropertyName = "PendingTimesheets")]
        public List<JSONBaseTimesheet> PendingTimesheets { get; set; } = new List<JSONBaseTimesheet>();

        [JsonProperty(PropertyName = "RejectedTimesheets")]
        public List<JSONBaseTimesheet> RejectedTimesheets { get; set; } = new List<JSONBaseTimesheet>();

        [JsonProperty(PropertyName = "UnsignedTimesheets")]
        public List<JSONBaseTimesheet> UnsignedTimesheets { get; set; } = new List<JSONBaseTimesheet>();
    }
}
