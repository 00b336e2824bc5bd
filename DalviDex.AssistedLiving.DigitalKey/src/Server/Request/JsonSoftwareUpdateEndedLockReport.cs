/*
 * Maps a software-update-ended lock report to JSON, where the report's Created time is sent as a
 * UTC ISO 8601 EndedAt string on top of the base fields.
 */
using SharedCore.Helpers;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JsonSoftwareUpdateEndedLockReport : JSONLockReportRequest
    {
        [JsonProperty("EndedAt")]
        internal string EndedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is SoftwareUpdateEndedLockReport report)
            {
                EndedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The end time comes back only through EndedAt into Created. Failure of the base mapping
        /// stops the method before that.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is SoftwareUpdateEndedLockReport report)
            {
                report.Created = EndedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
