namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// A log file read from the lock, as a base64 string.
    /// </summary>
    public class UploadLogFileLockReport : LockReport
    {
        public string LogFile { get; set; } = string.Empty;
    }
}
