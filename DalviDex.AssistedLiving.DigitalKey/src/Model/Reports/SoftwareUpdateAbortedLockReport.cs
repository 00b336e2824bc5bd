namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// A firmware update of the lock was aborted.
    /// </summary>
    public class SoftwareUpdateAbortedLockReport : LockReport
    {
    }
}
