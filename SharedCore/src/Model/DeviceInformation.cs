namespace SharedCore.Model
{
    /// <summary>
    /// Device model and current radio type. Both default to empty strings rather than null.
    /// </summary>
    public class DeviceInformation
    {
        /// <summary>
        /// Device model
        /// </summary>
        public string Model { get; set; } = string.Empty;

        /// <summary>
        /// Current network radio type
        /// </summary>
        public string Radio { get; set; } = string.Empty;
    }
}
