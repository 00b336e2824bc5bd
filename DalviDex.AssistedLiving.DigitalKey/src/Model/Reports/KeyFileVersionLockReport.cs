namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The key file version installed in the lock, and whether this session installed it.
    /// </summary>
    public class KeyFileVersionLockReport : LockReport
    {
        public int InstalledVersion { get; set; }

        public bool DidUpdateLock { get; set; }
    }
}
