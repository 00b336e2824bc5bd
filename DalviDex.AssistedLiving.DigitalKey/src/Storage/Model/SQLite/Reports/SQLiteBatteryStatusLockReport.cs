/*
 * Stores a BatteryStatusLockReport as a queued SQLite row: battery values before and after,
 * optional temperature, resistor and energy readings, and a depassivation attempt count, on top of
 * the SQLiteLockReport columns. Both map methods call the base first and copy all six values only
 * when the object is this report type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Queued BatteryStatusLockReport.
    /// </summary>
    internal class SQLiteBatteryStatusLockReport : SQLiteLockReport
    {
        [Column("ValueBefore")]
        public int ValueBefore { get; set; }

        [Column("ValueAfter")]
        public int ValueAfter { get; set; }

        /// <summary>
        /// Nullable, like ResistorValueAfter and EnergyCost, so a reading the model lacks is stored
        /// as NULL rather than 0; for example, a report with ValueBefore 80 and no temperature is
        /// stored as 80 and NULL, and maps back as 80 and null.
        /// </summary>
        [Column("TemperatureCelsius")]
        public int? TemperatureCelsius { get; set; }

        [Column("ResistorValueAfter")]
        public int? ResistorValueAfter { get; set; }

        [Column("EnergyCost")]
        public int? EnergyCost { get; set; }

        /// <summary>
        /// Not nullable, so a count of 0 is stored as 0, never as NULL.
        /// </summary>
        [Column("BatteryDepassivationAttempts")]
        public int BatteryDepassivationAttempts { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is BatteryStatusLockReport o)
            {
                ValueBefore = o.ValueBefore;
                ValueAfter = o.ValueAfter;
                TemperatureCelsius = o.TemperatureCelsius;
                ResistorValueAfter = o.ResistorValueAfter;
                EnergyCost = o.EnergyCost;
                BatteryDepassivationAttempts = o.BatteryDepassivationAttempts;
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

            // Copies back all six values, the three nullable readings included, so a NULL column
            // sets the model's reading to null.
            if (modelObject is BatteryStatusLockReport o)
            {
                o.ValueBefore = ValueBefore;
                o.ValueAfter = ValueAfter;
                o.TemperatureCelsius = TemperatureCelsius;
                o.ResistorValueAfter = ResistorValueAfter;
                o.EnergyCost = EnergyCost;
                o.BatteryDepassivationAttempts = BatteryDepassivationAttempts;
                return true;
            }

            return false;
        }
    }
}
