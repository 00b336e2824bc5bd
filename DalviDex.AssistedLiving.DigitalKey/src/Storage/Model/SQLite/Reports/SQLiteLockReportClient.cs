/*
 * Stores one link between a client id and a lock report id as its own SQLite row, so a single
 * report can be linked to many clients. Each map method runs SQLiteIdentifiableObject's mapping
 * first, and copies the two ids only when that succeeds and the object is a LockReportClient.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Row linking a client to a queued lock report.
    /// </summary>
    internal class SQLiteLockReportClient : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("ClientId")]
        public string ClientId { get; set; } = string.Empty;

        /// <summary>
        /// Indexed, so queries that filter links by LockReportId can use the index instead of a
        /// full table scan.
        /// </summary>
        [Column("LockReportId")]
        [Indexed]
        public string LockReportId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // Both ids are copied as they are; whether LockReportId names an existing report row
            // is not checked here.
            if (modelObject is LockReportClient o)
            {
                ClientId = o.ClientId;
                LockReportId = o.LockReportId;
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

            if (modelObject is LockReportClient o)
            {
                o.ClientId = ClientId;
                o.LockReportId = LockReportId;
                return true;
            }

            return false;
        }
    }
}
