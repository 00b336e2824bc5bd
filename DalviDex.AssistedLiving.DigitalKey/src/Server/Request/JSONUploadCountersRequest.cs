/*
 * Carries a lock's counters payload as one JSON string, copied to and from
 * UploadCountersLockReport.CountersData with no base mapping step.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONUploadCountersRequest : IMappedModelObject
    {
        [JsonProperty("Counters")]
        internal string Counters { get; set; } = string.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is UploadCountersLockReport report)
            {
                Counters = report.CountersData;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies Counters with no check, so an empty or null value reaches the report unchanged.
        /// </summary>
        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is UploadCountersLockReport report)
            {
                report.CountersData = Counters;
                return true;
            }

            return false;
        }
    }
}
