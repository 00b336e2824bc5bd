namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Whether the lock supports B3FOTA.
    /// </summary>
    public class B3FotaSupportedLockReport : LockReport
    {
        public bool IsB3FotaSupported { get; set; }
    }
}
