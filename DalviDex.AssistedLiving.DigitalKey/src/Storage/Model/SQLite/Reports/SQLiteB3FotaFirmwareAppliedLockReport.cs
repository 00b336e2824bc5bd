/*
 * Stores a B3FotaFirmwareAppliedLockReport as a queued SQLite row, adding its applied status and
 * SyncId to the columns of SQLiteLockReport. Each map method runs the base mapping first, so the
 * report and lock columns are copied before these two, and a false result from any level stops the
 * copy.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued B3FotaFirmwareAppliedLockReport.
    /// </summary>
    internal class SQLiteB3FotaFirmwareAppliedLockReport : SQLiteLockReport
    {
        [Column("FirmwareAppliedStatus")]
        public int FirmwareAppliedStatus { get; set; }

        /// <summary>
        /// Empty only until MapFromModel runs, which copies whatever SyncId the model holds.
        /// </summary>
        [Column("SyncId")]
        public string SyncId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // Reached only after the base accepted the object as a LockReport; any other report
            // type returns false with the base columns already filled.
            if (modelObject is B3FotaFirmwareAppliedLockReport o)
            {
                FirmwareAppliedStatus = o.FirmwareAppliedStatus;
                SyncId = o.SyncId;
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

            if (modelObject is B3FotaFirmwareAppliedLockReport o)
            {
                o.FirmwareAppliedStatus = FirmwareAppliedStatus;
                o.SyncId = SyncId;
                return true;
            }

            return false;
        }
    }
}
