/*
 * Stores an UploadCountersLockReport as a row. The counters travel as a single string column
 * beside the columns SQLiteLockReport maps, and both mapping methods run the base mapping first.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued UploadCountersLockReport.
    /// </summary>
    internal class SQLiteUploadCountersLockReport : SQLiteLockReport
    {
        /// <summary>
        /// Starts as an empty string rather than null, and keeps that value until MapFromModel
        /// overwrites it with whatever the model holds.
        /// </summary>
        [Column("CountersData")]
        public string CountersData { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is UploadCountersLockReport o)
            {
                CountersData = o.CountersData;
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

            if (modelObject is UploadCountersLockReport o)
            {
                o.CountersData = CountersData;
                return true;
            }

            return false;
        }
    }
}
