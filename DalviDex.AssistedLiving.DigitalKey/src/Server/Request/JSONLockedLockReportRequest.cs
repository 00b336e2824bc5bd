/*
 * Maps a LockedLockReport to and from JSON. Beyond the shared lock fields copied by the base
 * mapper, the only value is the report's Created time, sent as LockedAt.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Lock report; the lock time travels as an ISO 8601 UTC string.
    /// </summary>
    internal class JSONLockedLockReportRequest : JSONLockReportRequest
    {
        /// <summary>
        /// Empty by default, and that empty text is what MapToModel parses when the body had no
        /// LockedAt key.
        /// </summary>
        [JsonProperty("LockedAt")]
        internal string LockedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // The base runs first: for a LockReport of another kind, LockedAt keeps its old value
            // while the shared fields are overwritten.
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is LockedLockReport report)
            {
                LockedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is LockedLockReport report)
            {
                report.Created = LockedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
