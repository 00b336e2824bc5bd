/*
 * Maps a CommunicationFailedLockReport to and from JSON. The base mapper copies the shared lock
 * fields, then both error codes pass through unchanged and the report's Created time travels as
 * FailedAt.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Failed communication with a lock, with the error codes of the failure.
    /// </summary>
    internal class JSONCommunicationFailedReportRequest : JSONLockReportRequest
    {
        /// <summary>
        /// The codes are copied as plain ints with no lookup or range check, so a code of 0 or a
        /// negative code reaches the JSON as is.
        /// </summary>
        [JsonProperty("ErrorCode")]
        internal int ErrorCode { get; set; }
        [JsonProperty("MinorErrorCode")]
        internal int MinorErrorCode { get; set; }
        [JsonProperty("FailedAt")]
        internal string FailedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is CommunicationFailedLockReport report)
            {
                ErrorCode = report.ErrorCode;
                MinorErrorCode = report.MinorErrorCode;
                FailedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            // A LockReport of another kind receives the shared fields from the body before this
            // returns false, and its own fields stay untouched.
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is CommunicationFailedLockReport report)
            {
                report.ErrorCode = ErrorCode;
                report.MinorErrorCode = MinorErrorCode;
                report.Created = FailedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
