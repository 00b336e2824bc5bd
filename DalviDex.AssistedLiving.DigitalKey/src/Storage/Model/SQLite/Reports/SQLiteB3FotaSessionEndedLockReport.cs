/*
 * Stores a B3FotaSessionEndedLockReport as a queued SQLite row: the distribution status, firmware
 * length and offset, and SyncId, on top of the SQLiteLockReport columns. MapFromModel and
 * MapToModel each call the base first and copy their own four values only when the base succeeds
 * and the object is this report type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued B3FotaSessionEndedLockReport.
    /// </summary>
    internal class SQLiteB3FotaSessionEndedLockReport : SQLiteLockReport
    {
        [Column("FirmwareDistributionStatus")]
        public int FirmwareDistributionStatus { get; set; }

        [Column("FirmwareLength")]
        public int FirmwareLength { get; set; }

        /// <summary>
        /// Kept as its own int column beside FirmwareLength; the row does no arithmetic on either
        /// value.
        /// </summary>
        [Column("FirmwareOffset")]
        public int FirmwareOffset { get; set; }

        [Column("SyncId")]
        public string SyncId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is B3FotaSessionEndedLockReport o)
            {
                FirmwareDistributionStatus = o.FirmwareDistributionStatus;
                FirmwareLength = o.FirmwareLength;
                FirmwareOffset = o.FirmwareOffset;
                SyncId = o.SyncId;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes onto a model instance the caller already made, so the model keeps values this
        /// class does not map; false means the base rejected the object or it is not a
        /// B3FotaSessionEndedLockReport.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is B3FotaSessionEndedLockReport o)
            {
                o.FirmwareDistributionStatus = FirmwareDistributionStatus;
                o.FirmwareLength = FirmwareLength;
                o.FirmwareOffset = FirmwareOffset;
                o.SyncId = SyncId;
                return true;
            }

            return false;
        }
    }
}
