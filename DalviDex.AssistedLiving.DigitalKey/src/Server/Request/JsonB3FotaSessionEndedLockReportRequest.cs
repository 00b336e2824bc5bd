/*
 * Maps a B3FotaSessionEndedLockReport to and from JSON. The base mapper copies the shared lock
 * fields first. This class then adds the distribution status, the firmware length and offset, the
 * SyncId, and the report's Created time as EndedAt. Both directions copy the same five values.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// State of a bit by bit firmware transfer when its session ended.
    /// </summary>
    internal class JsonB3FotaSessionEndedLockReportRequest : JSONLockReportRequest
    {
        [JsonProperty("FirmwareDistributionStatus")]
        internal int FirmwareDistributionStatus { get; set; }
        /// <summary>
        /// Length and offset are copied separately with no check between them. A length of 1000
        /// with an offset of 400 goes out as those two numbers, and an offset past the length would
        /// go out the same way.
        /// </summary>
        [JsonProperty("FirmwareLength")]
        internal int FirmwareLength { get; set; }
        [JsonProperty("FirmwareOffset")]
        internal int FirmwareOffset { get; set; }
        [JsonProperty("SyncId")]
        internal string SyncId { get; set; } = string.Empty;
        [JsonProperty("EndedAt")]
        internal string EndedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // When the base mapping fails, the transfer fields here are left as they were.
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is B3FotaSessionEndedLockReport report)
            {
                FirmwareDistributionStatus = report.FirmwareDistributionStatus;
                FirmwareLength = report.FirmwareLength;
                FirmwareOffset = report.FirmwareOffset;
                SyncId = report.SyncId;
                EndedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is B3FotaSessionEndedLockReport report)
            {
                report.FirmwareDistributionStatus = FirmwareDistributionStatus;
                report.FirmwareLength = FirmwareLength;
                report.FirmwareOffset = FirmwareOffset;
                report.SyncId = SyncId;
                report.Created = EndedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
