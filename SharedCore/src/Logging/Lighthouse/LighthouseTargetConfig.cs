namespace SharedCore.Logging.Lighthouse
{
    /// <summary>
    /// What Logger.ConfigureLighthouse needs to upload log lines: the server, the lowest level
    /// sent (NLog ordinal, 0 = Trace ... 5 = Fatal) and the identity of the phone sent with every
    /// line.
    /// </summary>
    public class LighthouseTargetConfig
    {
        public bool IsEnabled { get; set; }
        public string ServerUrl { get; set; } = string.Empty;
        public int LogLevel { get; set; }
        public string SystemIdentifier { get; set; } = string.Empty;
        public string DeviceIdentifier { get; set; } = string.Empty;
        public string DeviceModel { get; set; } = string.Empty;
        public string DeviceOSVersion { get; set; } = string.Empty;
        public string SoftwareVersion { get; set; } = string.Empty;
    }
}
