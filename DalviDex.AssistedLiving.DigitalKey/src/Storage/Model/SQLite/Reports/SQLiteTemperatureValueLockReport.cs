/*
 * Stores a TemperatureValueLockReport as a row, adding one integer column to those
 * SQLiteLockReport maps. Both mapping methods chain to the base before copying it.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued TemperatureValueLockReport.
    /// </summary>
    internal class SQLiteTemperatureValueLockReport : SQLiteLockReport
    {
        /// <summary>
        /// Holds whole degrees only: the column is an int, so no fractional part is stored.
        /// </summary>
        [Column("ValueCelsius")]
        public int ValueCelsius { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is TemperatureValueLockReport o)
            {
                ValueCelsius = o.ValueCelsius;
                return true;
            }

            // Any other model type yields false, even when the base mapping succeeded.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is TemperatureValueLockReport o)
            {
                o.ValueCelsius = ValueCelsius;
                return true;
            }

            return false;
        }
    }
}
