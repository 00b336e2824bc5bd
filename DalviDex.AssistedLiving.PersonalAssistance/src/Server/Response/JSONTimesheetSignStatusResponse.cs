/*
 * Holds the signing state that SignTimesheetStatus hands back unchanged, deserialized into the
 * model's TimesheetSignStatus enum.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.PersonalAssistance.Model;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Response
{
    internal class JSONTimesheetSignStatusResponse
    {
        [JsonProperty(PropertyName = "SigningStatus")]
        public TimesheetSignStatus SigningStatus { get; set; }
    }
}
