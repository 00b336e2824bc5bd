/*
 * Carries a timesheet's client, year, month and unapproved-activities flag in JSON form and copies
 * them onto a model Timesheet. MapToModel lets the base class map its part first and copies the
 * four fields only when that succeeds and the target is a Timesheet.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.PersonalAssistance.Model;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Objects
{
    /// <summary>
    /// A timesheet as the todo and done lists carry it ("Id" maps to the model's ObjectId). The
    /// status is not part of it.
    /// </summary>
    public class JSONBaseTimesheet : JsonIdentifiableObject
    {
        [JsonProperty(PropertyName = "ClientId")]
        public string ClientId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "Year")]
        public int Year { get; set; }

        [JsonProperty(PropertyName = "Month")]
        public int Month { get; set; }

        [JsonProperty(PropertyName = "UnapprovedClientActivities")]
        public bool UnapprovedClientActivities { get; set; }

        public override bool MapToModel(object modelObject)
        {
            // If the base mapping fails, none of the timesheet fields are copied.
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            // A target that is not a Timesheet returns false even though the base mapping already
            // succeeded.
            if (modelObject is Timesheet timesheet)
            {
                timesheet.ClientId = this.ClientId;
                timesheet.Year = this.Year;
                timesheet.Month = this.Month;
                timesheet.UnapprovedClientActivities = this.UnapprovedClientActivities;
                return true;
            }
            return false;
        }
    }
}
