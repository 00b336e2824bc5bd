namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The blacklist version installed in the lock, and whether this session installed it.
    /// </summary>
    public class LockBlacklistInstalledVersionLockReport : LockReport
    {
        public uint InstalledVersion { get; set; }

        public bool DidUpdateLock { get; set; }

        public string BlacklistId { get; set; } = string.Empty;
    }
}
