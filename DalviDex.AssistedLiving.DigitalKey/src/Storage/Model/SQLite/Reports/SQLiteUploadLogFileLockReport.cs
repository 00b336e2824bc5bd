using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// UploadLogFileLockReport class
    /// </summary>
    internal class SQLiteUploadLogFileLockReport : SQLiteLockReport
    {
        /// <summary>
        /// TABLE_NAME and COLUMN_LOG_FILE must match the Column attribute below, or queries built
        /// from them will miss the data.
        /// </summary>
        internal static readonly string TABLE_NAME = "UploadLogFileLockReports";
        internal static readonly string COLUMN_LOG_FILE = "LogFile";

        /// <summary>
        /// Gets or sets the log file
        /// </summary>
        [Column("LogFile")]
        public string LogFile { get; set; } = string.Empty;

        /// <summary>
        /// Maps (from) this instance using the specified model object.
        /// </summary>
        /// <param name="modelObject">The model object.</param>
        /// <returns></returns>
        public override bool MapFromModel(object modelObject)
        {
            // The base mapping must succeed before LogFile is copied; a false result from it is
            // passed straight through.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // Any model that is not an UploadLogFileLockReport is rejected after the base fields
            // have already been copied.
            if (modelObject is UploadLogFileLockReport report)
            {
                this.LogFile = report.LogFile;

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
            // The shared fields are mapped into the model before the type check, so false can
            // still leave the model partly written.
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is UploadLogFileLockReport report)
            {
                report.LogFile = this.LogFile;

                return true;
            }

            return false;
        }
    }
}
