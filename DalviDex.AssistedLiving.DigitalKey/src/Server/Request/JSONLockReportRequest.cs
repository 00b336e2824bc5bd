using System.Collections.Generic;
using Newtonsoft.Json;
using SharedCore.Model.Mapper;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Body fields common to the lock reports: who sent the report from which phone, in which
    /// organization and location, and the clients it concerns. The lock id travels in the URL.
    /// ClientIds is not mapped from the report; the sender fills it from the report's client rows.
    /// </summary>
    internal abstract class JSONLockReportRequest : IMappedModelObject
    {
        [JsonProperty("ClientIds")]
        internal List<string> ClientIds { get; set; } = new List<string>();

        [JsonProperty("LocationId")]
        internal string LocationId { get; set; } = string.Empty;

        [JsonProperty("MobilePhoneId")]
        internal string MobilePhoneId { get; set; } = string.Empty;

        [JsonProperty("OrganizationId")]
        internal string OrganizationId { get; set; } = string.Empty;

        [JsonProperty("ResourceId")]
        internal string ResourceId { get; set; } = string.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is LockReport report)
            {
                LocationId = report.LocationId;
                MobilePhoneId = report.MobilePhoneId;
                OrganizationId = report.OrganizationId;
                ResourceId = report.ResourceId;
                return true;
            }
            return false;
        }

        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is LockReport report)
            {
                report.LocationId = LocationId;
                report.MobilePhoneId = MobilePhoneId;
                report.OrganizationId = OrganizationId;
                report.ResourceId = ResourceId;
                return true;
            }
            return false;
        }
    }
}
