namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The counters read from the lock, as a base64 string.
    /// </summary>
    public class UploadCountersLockReport : LockReport
    {
        public string CountersData { get; set; } = string.Empty;
    }
}
