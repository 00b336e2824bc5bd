/*
 * Maps a software-update-started lock report to JSON, sending the report's Created time as a UTC
 * ISO 8601 StartedAt string after the lock report base fields.
 */
using SharedCore.Helpers;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JsonSoftwareUpdateStartedLockReport : JSONLockReportRequest
    {
        [JsonProperty("StartedAt")]
        internal string StartedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is SoftwareUpdateStartedLockReport report)
            {
                StartedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// StartedAt is parsed into Created by the shared helper. A
        /// non-SoftwareUpdateStartedLockReport gives false after the base mapping has already run.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is SoftwareUpdateStartedLockReport report)
            {
                report.Created = StartedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
