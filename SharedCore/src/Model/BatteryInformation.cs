namespace SharedCore.Model
{
    /// <summary>
    /// Power state of the phone as the platform reports it.
    /// </summary>
    public class BatteryInformation
    {
        public bool IsDeviceIdle { get; set; }
        public bool IsIgnoringBatteryOptimize { get; set; }
        public bool IsInPowerSavingMode { get; set; }
        public bool IsInteractive { get; set; }
        public bool IsSustainedPerformance { get; set; }
        public bool IsWakeLockLevelSuppported { get; set; }
    }
}
