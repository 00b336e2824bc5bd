/*
 * Maps a "went" lock report to JSON, sending its Created time as a UTC ISO 8601 WentAt string on
 * top of the lock report base fields.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONWentLockReportRequest : JSONLockReportRequest
    {
        [JsonProperty("WentAt")]
        internal string WentAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is WentLockReport report)
            {
                WentAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the base mapping first. A non-WentLockReport then gives false, and otherwise
        /// Created is set from the parsed WentAt.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is WentLockReport report)
            {
                report.Created = WentAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
