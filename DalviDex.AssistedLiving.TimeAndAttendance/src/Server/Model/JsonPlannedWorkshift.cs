/*
 * Turns a planned workshift received from the server into a PlannedWorkshift model. After the base
 * class maps its fields, MapToModel copies the resource and organisation ids and parses start and
 * end, returning false when the base fails or the object is another type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Model
{
    /// <summary>
    /// A Json object representing a <see cref="PlannedWorkshift"/> with its planned client
    /// activities. Times are ISO 8601 UTC strings.
    /// </summary>
    public class JsonPlannedWorkshift : JsonIdentifiableObject
    {
        [JsonProperty("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;
        [JsonProperty("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;
        [JsonProperty("StartTime")]
        public string StartTime { get; set; } = string.Empty;
        [JsonProperty("EndTime")]
        public string EndTime { get; set; } = string.Empty;
        /// <summary>
        /// The planned client activities come nested inside the workshift, each in the
        /// JsonPlannedClientActivities form, and the list starts empty when the key is absent.
        /// </summary>
        [JsonProperty("PlannedClientActivities")]
        public List<JsonPlannedClientActivities> PlannedClientActivities { get; set; } = new List<JsonPlannedClientActivities>();

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is PlannedWorkshift plannedWorkshift)
            {
                plannedWorkshift.ResourceId = this.ResourceId;
                plannedWorkshift.OrganizationId = this.OrganizationId;
                // A missing time stays null rather than becoming DateTime.MinValue.
                plannedWorkshift.StartTime = string.IsNullOrEmpty(this.StartTime) ? null : DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(this.StartTime);
                // EndTime follows the same rule as StartTime, so a shift can have a start and no
                // end, or neither.
                plannedWorkshift.EndTime = string.IsNullOrEmpty(this.EndTime) ? null : DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(this.EndTime);
                return true;
            }
            return false;
        }
    }
}
