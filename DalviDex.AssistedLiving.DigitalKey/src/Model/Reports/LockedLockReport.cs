namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The lock was locked; Created is the time of the lock operation.
    /// </summary>
    public class LockedLockReport : LockReport
    {
    }
}
