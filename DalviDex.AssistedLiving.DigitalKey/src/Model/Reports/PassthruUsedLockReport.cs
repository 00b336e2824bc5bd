namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// An online passthru code was used to get into the lock.
    /// </summary>
    public class PassthruUsedLockReport : LockReport
    {
    }
}
