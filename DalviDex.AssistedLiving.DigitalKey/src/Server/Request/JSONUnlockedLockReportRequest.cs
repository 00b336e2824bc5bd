/*
 * Maps an unlocked-lock report to JSON, where the report's Created time is sent as a UTC ISO 8601
 * UnlockedAt string after the lock report base fields.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONUnlockedLockReportRequest : JSONLockReportRequest
    {
        [JsonProperty("UnlockedAt")]
        internal string UnlockedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is UnlockedLockReport report)
            {
                UnlockedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false if the base mapping fails or the object is not an UnlockedLockReport.
        /// Otherwise Created is replaced by the parsed UnlockedAt.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is UnlockedLockReport report)
            {
                report.Created = UnlockedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
