namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The lock data read from the lock, as a base64 string.
    /// </summary>
    public class UploadLockDataLockReport : LockReport
    {
        public string LockData { get; set; } = string.Empty;
    }
}
