namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// A stored offline passthru code was used to get into the lock.
    /// </summary>
    public class OfflinePassthruUsedLockReport : LockReport
    {
    }
}
