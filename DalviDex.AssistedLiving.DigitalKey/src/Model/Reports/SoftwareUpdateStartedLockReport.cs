namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// A firmware update of the lock was started.
    /// </summary>
    public class SoftwareUpdateStartedLockReport : LockReport
    {
    }
}
