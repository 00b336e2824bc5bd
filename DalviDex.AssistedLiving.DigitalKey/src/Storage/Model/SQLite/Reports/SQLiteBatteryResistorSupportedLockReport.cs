/*
 * Stores a BatteryResistorSupportedLockReport as a queued SQLite row, adding one flag to the
 * SQLiteLockReport columns. Each map method calls the base mapping first and copies the flag only
 * when the object is this exact report type, or one derived from it.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued BatteryResistorSupportedLockReport.
    /// </summary>
    internal class SQLiteBatteryResistorSupportedLockReport : SQLiteLockReport
    {
        [Column("IsResistorSupported")]
        public bool IsResistorSupported { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // If the pattern test fails, the base columns have already been copied, yet the method
            // still returns false.
            if (modelObject is BatteryResistorSupportedLockReport o)
            {
                IsResistorSupported = o.IsResistorSupported;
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

            if (modelObject is BatteryResistorSupportedLockReport o)
            {
                o.IsResistorSupported = IsResistorSupported;
                return true;
            }

            return false;
        }
    }
}
