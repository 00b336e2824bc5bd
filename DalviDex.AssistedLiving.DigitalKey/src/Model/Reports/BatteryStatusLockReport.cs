namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Battery values read from the lock before and after the operation. The optional values are
    /// null when the lock does not support them.
    /// </summary>
    public class BatteryStatusLockReport : LockReport
    {
        public int ValueBefore { get; set; }

        public int ValueAfter { get; set; }

        public int? TemperatureCelsius { get; set; }

        public int? ResistorValueAfter { get; set; }

        public int? EnergyCost { get; set; }

        public int BatteryDepassivationAttempts { get; set; }
    }
}
