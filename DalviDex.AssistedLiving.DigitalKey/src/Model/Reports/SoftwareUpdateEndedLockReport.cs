namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// A firmware update of the lock ended.
    /// </summary>
    public class SoftwareUpdateEndedLockReport : LockReport
    {
    }
}
