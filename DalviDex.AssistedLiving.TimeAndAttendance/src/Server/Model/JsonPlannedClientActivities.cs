/*
 * Turns a planned client activity received from the server into a PlannedClientActivity model.
 * Only the server-to-model direction is written here: MapToModel lets the base class map its
 * fields, then copies the workshift, client, name and description and parses the two time strings,
 * returning false if the base fails or the object is not a PlannedClientActivity.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing a <see cref="PlannedClientActivity"/>; Services holds the ids of
    /// the services planned for the visit. Times are ISO 8601 UTC strings.
    /// </summary>
    public class JsonPlannedClientActivities : JsonIdentifiableObject
    {
        [JsonProperty("WorkshiftId")]
        public string WorkshiftId { get; set; } = string.Empty;
        [JsonProperty("ClientId")]
        public string ClientId { get; set; } = string.Empty;
        [JsonProperty("Name")]
        public string Name { get; set; } = string.Empty;
        [JsonProperty("Description")]
        public string Description { get; set; } = string.Empty;
        [JsonProperty("StartTime")]
        public string StartTime { get; set; } = string.Empty;
        [JsonProperty("EndTime")]
        public string EndTime { get; set; } = string.Empty;
        /// <summary>
        /// Service ids arrive as plain strings, not objects; the list starts empty, so a body
        /// without this key still gives a usable list.
        /// </summary>
        [JsonProperty("Services")]
        public List<string> Services { get; set; } = new List<string>();

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is PlannedClientActivity plannedClientActivity)
            {
                plannedClientActivity.WorkshiftId = this.WorkshiftId;
                plannedClientActivity.ClientId = this.ClientId;
                plannedClientActivity.Name = this.Name;
                plannedClientActivity.Description = this.Description;
                // An empty or missing time gives null rather than a parsed value; for example
                // StartTime "" leaves the model's StartTime null.
                plannedClientActivity.StartTime = string.IsNullOrEmpty(this.StartTime) ? null : DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(this.StartTime);
                plannedClientActivity.EndTime = string.IsNullOrEmpty(this.EndTime) ? null : DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(this.EndTime);
                return true;
            }
            return false;
        }
    }
}
