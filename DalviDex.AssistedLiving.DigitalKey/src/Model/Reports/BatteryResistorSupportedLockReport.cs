namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Whether the lock can measure its battery resistance.
    /// </summary>
    public class BatteryResistorSupportedLockReport : LockReport
    {
        public bool IsResistorSupported { get; set; }
    }
}
