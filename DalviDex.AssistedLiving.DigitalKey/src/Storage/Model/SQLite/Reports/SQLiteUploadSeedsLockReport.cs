using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// SQLite UploadSeedsLockReport
    /// </summary>
    internal class SQLiteUploadSeedsLockReport : SQLiteLockReport
    {
        /// <summary>
        /// Unlike the sibling report classes, this one declares no TABLE_NAME constant, only the
        /// column name.
        /// </summary>
        internal static readonly string COLUMN_SEEDS = "Seeds";

        /// <summary>
        /// Gets or sets the Seeds
        /// </summary>
        [Column("Seeds")]
        public string Seeds { get; set; } = string.Empty;

        /// <summary>
        /// Maps (from) this instance using the specified model object.
        /// </summary>
        /// <param name="modelObject">The model object.</param>
        /// <returns></returns>
        public override bool MapFromModel(object modelObject)
        {
            // The base mapping runs first and its failure ends the mapping before Seeds is copied.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is UploadSeedsLockReport report)
            {
                this.Seeds = report.Seeds;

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
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            // Only an UploadSeedsLockReport receives Seeds; any other type returns false after the
            // base fields were written.
            if (modelObject is UploadSeedsLockReport report)
            {
                report.Seeds = this.Seeds;

                return true;
            }

            return false;
        }
    }
}
