/*
 * Stores a SoftwareVersionLockReport as a row. The base SQLiteLockReport handles the shared report
 * columns. This class adds the version as three separate integer columns rather than one text
 * value, and copies them field by field in each direction.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued SoftwareVersionLockReport.
    /// </summary>
    internal class SQLiteSoftwareVersionLockReport : SQLiteLockReport
    {
        /// <summary>
        /// Major, minor and revision are kept apart, so a version such as 2.14.3 fills three
        /// columns with 2, 14 and 3.
        /// </summary>
        [Column("SoftwareVersionMajor")]
        public int SoftwareVersionMajor { get; set; }

        [Column("SoftwareVersionMinor")]
        public int SoftwareVersionMinor { get; set; }

        [Column("SoftwareVersionRevision")]
        public int SoftwareVersionRevision { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is SoftwareVersionLockReport o)
            {
                SoftwareVersionMajor = o.SoftwareVersionMajor;
                SoftwareVersionMinor = o.SoftwareVersionMinor;
                SoftwareVersionRevision = o.SoftwareVersionRevision;
                return true;
            }

            // Any model type other than SoftwareVersionLockReport ends here with false, after the
            // base mapping has already run.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is SoftwareVersionLockReport o)
            {
                o.SoftwareVersionMajor = SoftwareVersionMajor;
                o.SoftwareVersionMinor = SoftwareVersionMinor;
                o.SoftwareVersionRevision = SoftwareVersionRevision;
                return true;
            }

            return false;
        }
    }
}
