/*
 * Maps a passthru-used report to JSON, sending the report's creation time as a UTC ISO 8601 UsedAt
 * string after the lock report base fields.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JSONPassthruUsedLockReportRequest : JSONLockReportRequest
    {
        [JsonProperty("UsedAt")]
        internal string UsedAt { get; set; } = string.Empty;

        /// <summary>
        /// The model has no separate usage time, so Created is what goes out as UsedAt. A
        /// non-PassthruUsedLockReport gives false after the base mapping has run.
        /// </summary>
        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is PassthruUsedLockReport report)
            {
                UsedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is PassthruUsedLockReport report)
            {
                report.Created = UsedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
