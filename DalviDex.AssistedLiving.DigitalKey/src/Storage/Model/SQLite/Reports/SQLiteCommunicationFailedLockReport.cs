/*
 * Stores a CommunicationFailedLockReport as a queued SQLite row, adding the error code and minor
 * error code to the SQLiteLockReport columns. Each map method calls the base mapping first and
 * copies both codes only when the object is this report type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued CommunicationFailedLockReport.
    /// </summary>
    internal class SQLiteCommunicationFailedLockReport : SQLiteLockReport
    {
        [Column("ErrorCode")]
        public int ErrorCode { get; set; }

        [Column("MinorErrorCode")]
        public int MinorErrorCode { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // Both codes are copied together as plain ints; no value is checked or translated on
            // the way into the row.
            if (modelObject is CommunicationFailedLockReport o)
            {
                ErrorCode = o.ErrorCode;
                MinorErrorCode = o.MinorErrorCode;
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

            if (modelObject is CommunicationFailedLockReport o)
            {
                o.ErrorCode = ErrorCode;
                o.MinorErrorCode = MinorErrorCode;
                return true;
            }

            return false;
        }
    }
}
