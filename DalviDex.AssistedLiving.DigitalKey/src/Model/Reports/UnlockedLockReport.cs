namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The lock was unlocked; Created is the time of the unlock.
    /// </summary>
    public class UnlockedLockReport : LockReport
    {
    }
}
