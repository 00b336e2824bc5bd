namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Registration of a staff member arriving at the lock.
    /// </summary>
    public class ArrivedLockReport : LockReport
    {
    }
}
