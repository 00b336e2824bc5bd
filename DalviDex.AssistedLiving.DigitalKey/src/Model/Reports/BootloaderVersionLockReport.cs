namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The bootloader version read from the lock.
    /// </summary>
    public class BootloaderVersionLockReport : LockReport
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Revision { get; set; }
    }
}
