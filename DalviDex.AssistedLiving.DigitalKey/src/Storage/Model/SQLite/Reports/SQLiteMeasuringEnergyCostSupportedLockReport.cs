/*
 * Stores a MeasuringEnergyCostSupportedLockReport as a queued SQLite row with one flag column
 * added to the SQLiteLockReport columns. Each map method calls the base mapping first and copies
 * the flag only when the object is this report type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued MeasuringEnergyCostSupportedLockReport.
    /// </summary>
    internal class SQLiteMeasuringEnergyCostSupportedLockReport : SQLiteLockReport
    {
        /// <summary>
        /// Stored by sqlite-net as an integer column, since SQLite has no boolean type.
        /// </summary>
        [Column("IsMeasuringEnergyCostSupported")]
        public bool IsMeasuringEnergyCostSupported { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is MeasuringEnergyCostSupportedLockReport o)
            {
                IsMeasuringEnergyCostSupported = o.IsMeasuringEnergyCostSupported;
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

            // False here leaves the model's flag as it was, though the base lock and report fields
            // have already been written.
            if (modelObject is MeasuringEnergyCostSupportedLockReport o)
            {
                o.IsMeasuringEnergyCostSupported = IsMeasuringEnergyCostSupported;
                return true;
            }

            return false;
        }
    }
}
