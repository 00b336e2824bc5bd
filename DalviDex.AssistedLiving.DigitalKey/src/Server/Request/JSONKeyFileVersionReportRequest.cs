/*
 * Maps a KeyFileVersionLockReport to and from JSON. The base mapper handles the shared lock
 * fields, and this class adds the installed key file version and the report's Created time, as
 * CheckedAt.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Key file version installed in a lock.
    /// </summary>
    internal class JSONKeyFileVersionReportRequest : JSONLockReportRequest
    {
        /// <summary>
        /// This is a signed int, while the blacklist requests use uint for their version.
        /// </summary>
        [JsonProperty("InstalledVersion")]
        internal int InstalledVersion { get; set; }
        [JsonProperty("CheckedAt")]
        internal string CheckedAt { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // Returns false without touching the version or the time whenever the base check or
            // the subtype check fails.
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is KeyFileVersionLockReport report)
            {
                InstalledVersion = report.InstalledVersion;
                CheckedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is KeyFileVersionLockReport report)
            {
                report.InstalledVersion = InstalledVersion;
                report.Created = CheckedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
