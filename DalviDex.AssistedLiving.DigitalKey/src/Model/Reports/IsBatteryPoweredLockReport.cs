namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Whether the lock runs on batteries.
    /// </summary>
    public class IsBatteryPoweredLockReport : LockReport
    {
        public bool IsBatteryPowered { get; set; }
    }
}
