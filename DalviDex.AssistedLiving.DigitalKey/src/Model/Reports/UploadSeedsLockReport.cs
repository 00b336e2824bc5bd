namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The seeds read from the lock, as a base64 string.
    /// </summary>
    public class UploadSeedsLockReport : LockReport
    {
        public string Seeds { get; set; } = string.Empty;
    }
}
