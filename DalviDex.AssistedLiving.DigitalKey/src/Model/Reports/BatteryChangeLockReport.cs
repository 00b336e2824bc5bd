namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The batteries of the lock were changed.
    /// </summary>
    public class BatteryChangeLockReport : LockReport
    {
    }
}
