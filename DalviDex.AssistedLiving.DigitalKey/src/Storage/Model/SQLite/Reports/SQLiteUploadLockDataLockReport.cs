using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// UploadLockDataLockReport class
    /// </summary>
    internal class SQLiteUploadLockDataLockReport : SQLiteLockReport
    {
        /// <summary>
        /// Column names are kept as constants so hand-written queries can refer to the same names
        /// that the Column attributes declare; the two must be changed together.
        /// </summary>
        internal static readonly string TABLE_NAME = "UploadLockDataLockReports";
        internal static readonly string COLUMN_LOCK_DATA = "LockData";

        /// <summary>
        /// Gets or sets the lock data
        /// </summary>
        [Column("LockData")]
        public string LockData { get; set; } = string.Empty;

        /// <summary>
        /// Maps (from) this instance using the specified model object.
        /// </summary>
        /// <param name="modelObject">The model object.</param>
        /// <returns></returns>
        public override bool MapFromModel(object modelObject)
        {
            // The base class maps the shared lock report fields first, so a failure there stops
            // the mapping before LockData is touched.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // Only an UploadLockDataLockReport is accepted; any other model type returns false
            // even after the base fields have been copied.
            if (modelObject is UploadLockDataLockReport report)
            {
                this.LockData = report.LockData;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps to the specified model object.
        /// </summary>
        /// <param name="modelObject">The model object.</param>
        /// <returns></returns>
        public override bool MapToModel(object modelObject)
        {
            // The base fields are written to the model first, so on a type mismatch the model may
            // be left partly filled.
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is UploadLockDataLockReport report)
            {
                report.LockData = this.LockData;

                return true;
            }

            return false;
        }
    }
}
