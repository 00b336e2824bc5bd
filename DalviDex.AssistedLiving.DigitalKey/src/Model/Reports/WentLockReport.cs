namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Registration of a staff member leaving the lock.
    /// </summary>
    public class WentLockReport : LockReport
    {
    }
}
