namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// State of a B3FOTA transfer when its session ended.
    /// </summary>
    public class B3FotaSessionEndedLockReport : LockReport
    {
        public int FirmwareDistributionStatus { get; set; }

        public int FirmwareLength { get; set; }

        public int FirmwareOffset { get; set; }

        public string SyncId { get; set; } = string.Empty;
    }
}
