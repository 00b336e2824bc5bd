/*
 * Stores a KeyFileVersionLockReport as a queued SQLite row: the installed key file version and
 * whether the lock was updated, beside the SQLiteLockReport columns. Both map methods call the
 * base mapping first and copy the two values only for this report type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued KeyFileVersionLockReport.
    /// </summary>
    internal class SQLiteKeyFileVersionLockReport : SQLiteLockReport
    {
        /// <summary>
        /// Signed int here, whereas SQLiteLockBlacklistInstalledVersionLockReport keeps its
        /// InstalledVersion as uint; each matches its own model's type.
        /// </summary>
        [Column("InstalledVersion")]
        public int InstalledVersion { get; set; }

        [Column("DidUpdateLock")]
        public bool DidUpdateLock { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is KeyFileVersionLockReport o)
            {
                InstalledVersion = o.InstalledVersion;
                DidUpdateLock = o.DidUpdateLock;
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

            if (modelObject is KeyFileVersionLockReport o)
            {
                o.InstalledVersion = InstalledVersion;
                o.DidUpdateLock = DidUpdateLock;
                return true;
            }

            return false;
        }
    }
}
