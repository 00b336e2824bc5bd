/*
 * Stores a LockBlacklistInstalledVersionLockReport as a queued SQLite row: the installed blacklist
 * version, whether the lock was updated, and the blacklist id, beside the SQLiteLockReport
 * columns. Each map method calls the base first and copies these three values only when the object
 * is this report type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued LockBlacklistInstalledVersionLockReport.
    /// </summary>
    internal class SQLiteLockBlacklistInstalledVersionLockReport : SQLiteLockReport
    {
        /// <summary>
        /// Unsigned, matching the model's uint, so no cast is needed in either map method.
        /// </summary>
        [Column("InstalledVersion")]
        public uint InstalledVersion { get; set; }

        [Column("DidUpdateLock")]
        public bool DidUpdateLock { get; set; }

        /// <summary>
        /// Empty only for a row that was never mapped; MapFromModel replaces it with the model's
        /// BlacklistId.
        /// </summary>
        [Column("BlacklistId")]
        public string BlacklistId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is LockBlacklistInstalledVersionLockReport o)
            {
                InstalledVersion = o.InstalledVersion;
                DidUpdateLock = o.DidUpdateLock;
                BlacklistId = o.BlacklistId;
                return true;
            }

            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is LockBlacklistInstalledVersionLockReport o)
            {
                o.InstalledVersion = InstalledVersion;
                o.DidUpdateLock = DidUpdateLock;
                o.BlacklistId = BlacklistId;
                return true;
            }

            return false;
        }
    }
}
