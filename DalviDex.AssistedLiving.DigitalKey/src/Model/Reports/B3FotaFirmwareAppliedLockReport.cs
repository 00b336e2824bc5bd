namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Result of applying a firmware transferred bit by bit (B3FOTA).
    /// </summary>
    public class B3FotaFirmwareAppliedLockReport : LockReport
    {
        public int FirmwareAppliedStatus { get; set; }

        public string SyncId { get; set; } = string.Empty;
    }
}
