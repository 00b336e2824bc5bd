/*
 * Carries the JSON body sent when an ended client activity is edited: new times, when the edit was
 * made, the double-manning flag, and the full lists of notes, services and specified times.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
    /// <summary>
    /// Body of an edit of an ended client activity.
    /// </summary>
    internal class JSONEditClientActivityRequest
    {
        [JsonProperty("StartTime")]
        public string StartTime { get; set; } = string.Empty;
        [JsonProperty("EndTime")]
        public string EndTime { get; set; } = string.Empty;
        [JsonProperty("EditedAt")]
        public string EditedAt { get; set; } = string.Empty;
        [JsonProperty("DoubleManned")]
        public bool DoubleManned { get; set; }
        /// <summary>
        /// The lists start empty, so a body built without filling them sends [] rather than null.
        /// </summary>
        [JsonProperty("Notes")]
        public List<JSONNote> Notes { get; set; } = new List<JSONNote>();
        [JsonProperty("ProvidedServices")]
        public List<JSONProvidedService> ProvidedServices { get; set; } = new List<JSONProvidedService>();
        [JsonProperty("SpecifiedTimes")]
        public List<JSONSpecifiedTime> SpecifiedTimes { get; set; } = new List<JSONSpecifiedTime>();
    }
}
