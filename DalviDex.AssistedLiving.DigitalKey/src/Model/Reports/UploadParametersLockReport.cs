namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// The parameters read from the lock, as a base64 string.
    /// </summary>
    public class UploadParametersLockReport : LockReport
    {
        public string ParameterData { get; set; } = string.Empty;
    }
}
