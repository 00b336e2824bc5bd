/*
 * Maps a LockBlacklistInstalledVersionLockReport to and from a JSON body that holds only the
 * installed version and the report's Created time, as CheckedAt. With no base class, no shared
 * lock fields are sent.
 */
using SharedCore.Model.Mapper;
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    /// <summary>
    /// Blacklist version a lock already had installed; it does not extend the common lock report
    /// base.
    /// </summary>
    internal class JSONBlacklistAlreadyUpdatedRequest : IMappedModelObject
    {
        /// <summary>
        /// This is a uint, so the version cannot be negative, unlike the int version in the key
        /// file report.
        /// </summary>
        [JsonProperty("InstalledVersion")]
        internal uint InstalledVersion { get; set; }
        [JsonProperty("CheckedAt")]
        internal string CheckedAt { get; set; } = string.Empty;

        public virtual bool MapFromModel(object modelObject)
        {
            if (modelObject is LockBlacklistInstalledVersionLockReport report)
            {
                InstalledVersion = report.InstalledVersion;
                // The same report type also maps through the blacklist update request, which sends
                // this time under UpdatedAt instead.
                CheckedAt = report.Created.GetISO8601UTCString();
                return true;
            }
            return false;
        }

        public virtual bool MapToModel(object modelObject)
        {
            if (modelObject is LockBlacklistInstalledVersionLockReport report)
            {
                report.InstalledVersion = InstalledVersion;
                report.Created = CheckedAt.GetUTCDateTimeFromISO8601UTCString();
                return true;
            }
            return false;
        }
    }
}
