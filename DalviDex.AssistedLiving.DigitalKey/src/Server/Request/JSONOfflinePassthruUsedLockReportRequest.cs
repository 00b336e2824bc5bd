/*
 * Maps an offline passthru-used report to JSON, adding its usage time as a UTC ISO 8601 string on
 * top of the lock report base fields.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONOfflinePassthruUsedLockReportRequest : JSONLockReportRequest
    {
        [JsonProperty("UsedAt")]
        internal string UsedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is OfflinePassthruUsedLockReport report)
            {
                UsedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// UsedAt is the only source for Created. The shared helper does the parsing, and how it
        /// treats an empty or malformed string decides what happens when the field is missing.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is OfflinePassthruUsedLockReport report)
            {
                report.Created = UsedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
