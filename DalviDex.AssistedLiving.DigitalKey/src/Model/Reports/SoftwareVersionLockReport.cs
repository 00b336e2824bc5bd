namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The firmware version read from the lock.
    /// </summary>
    public class SoftwareVersionLockReport : LockReport
    {
        public int SoftwareVersionMajor { get; set; }

        public int SoftwareVersionMinor { get; set; }

        public int SoftwareVersionRevision { get; set; }
    }
}
