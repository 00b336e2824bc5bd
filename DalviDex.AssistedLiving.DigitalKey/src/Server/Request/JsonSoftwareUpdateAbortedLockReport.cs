/*
 * Maps a software-update-aborted lock report to JSON, sending its Created time as a UTC ISO 8601
 * AbortedAt string after the lock report base fields.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JsonSoftwareUpdateAbortedLockReport : JSONLockReportRequest
    {
        [JsonProperty("AbortedAt")]
        internal string AbortedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is SoftwareUpdateAbortedLockReport report)
            {
                AbortedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Created is set only from AbortedAt, parsed by the shared helper. The method returns
        /// false if the base mapping fails or the type differs.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is SoftwareUpdateAbortedLockReport report)
            {
                report.Created = AbortedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
