/*
 * Stores a B3FotaSupportedLockReport as a queued SQLite row with one flag column added to the
 * SQLiteLockReport columns. Both map methods call the base first and copy the flag only when the
 * object is this report type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued B3FotaSupportedLockReport.
    /// </summary>
    internal class SQLiteB3FotaSupportedLockReport : SQLiteLockReport
    {
        /// <summary>
        /// SQLite has no boolean type, so sqlite-net stores this flag as an integer column.
        /// </summary>
        [Column("IsB3FotaSupported")]
        public bool IsB3FotaSupported { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is B3FotaSupportedLockReport o)
            {
                IsB3FotaSupported = o.IsB3FotaSupported;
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

            // A base success alone is not enough here: a LockReport of another type still returns
            // false, and the flag is left unset.
            if (modelObject is B3FotaSupportedLockReport o)
            {
                o.IsB3FotaSupported = IsB3FotaSupported;
                return true;
            }

            return false;
        }
    }
}
