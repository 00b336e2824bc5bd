namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Whether the door handle must be lifted before the lock can lock.
    /// </summary>
    public class RequiresLiftedDoorHandleBeforeLockingLockReport : LockReport
    {
        public bool RequiresLiftedDoorHandleBeforeLocking { get; set; }
    }
}
