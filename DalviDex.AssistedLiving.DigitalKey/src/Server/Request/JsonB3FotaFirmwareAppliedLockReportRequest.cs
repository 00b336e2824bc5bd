/*
 * Maps a B3FotaFirmwareAppliedLockReport to and from JSON. The base mapper copies the shared lock
 * fields, then the applied status and SyncId pass through unchanged and the report's Created time
 * travels as AppliedAt.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Result of applying a firmware transferred bit by bit.
    /// </summary>
    internal class JsonB3FotaFirmwareAppliedLockReportRequest : JSONLockReportRequest
    {
        /// <summary>
        /// The status is copied as a raw int with no translation, so its meaning rests on the
        /// model's values.
        /// </summary>
        [JsonProperty("FirmwareAppliedStatus")]
        internal int FirmwareAppliedStatus { get; set; }
        /// <summary>
        /// The session-ended request carries a SyncId under the same key.
        /// </summary>
        [JsonProperty("SyncId")]
        internal string SyncId { get; set; } = string.Empty;
        [JsonProperty("AppliedAt")]
        internal string AppliedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is B3FotaFirmwareAppliedLockReport report)
            {
                FirmwareAppliedStatus = report.FirmwareAppliedStatus;
                SyncId = report.SyncId;
                AppliedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is B3FotaFirmwareAppliedLockReport report)
            {
                report.FirmwareAppliedStatus = FirmwareAppliedStatus;
                // A null SyncId in the body is written to the model as null. The empty default
                // holds only when the key is absent.
                report.SyncId = SyncId;
                report.Created = AppliedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
