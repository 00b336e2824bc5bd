/*
 * Lists the fixed id strings for the lock settings form, one for each control, and none of them
 * takes an argument. Apart from Page, each value is the prefix "com.renrito.Id." followed by the
 * exact property name. A value can therefore be checked against its name at a glance, and a new
 * control id can follow the same pattern.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class LockSettingsPage
    {
        /// <summary>
        /// Page is the only value here that does not repeat its property name.
        /// </summary>
        public string Page => "com.renrito.Id.LockSettingsPage";
        public string LockModelSegment => "com.renrito.Id.LockModelSegment";
        public string LockVersionSegment => "com.renrito.Id.LockVersionSegment";
        public string EnableKnockingSwitch => "com.renrito.Id.EnableKnockingSwitch";
        public string KnockSensitivitySlider => "com.renrito.Id.KnockSensitivitySlider";
        public string NumberOfKnocksSlider => "com.renrito.Id.NumberOfKnocksSlider";
        public string EcoModeSwitch => "com.renrito.Id.EcoModeSwitch";
        public string PWMSlider => "com.renrito.Id.PWMSlider";
        public string LiftDoorHandleBeforeLockingSwitch => "com.renrito.Id.LiftDoorHandleBeforeLockingSwitch";
        public string Assa2500Switch => "com.renrito.Id.Assa2500Switch";
        public string ReverseBeforeLockingSwitch => "com.renrito.Id.ReverseBeforeLockingSwitch";
        public string BLERangeSlider => "com.renrito.Id.BLERangeSlider";

        /// <summary>
        /// This and the properties below form a second group, set off by the blank line and headed
        /// by the advanced settings drop-down id.
        /// </summary>
        public string AdvancedSettingsDropDownList => "com.renrito.Id.AdvancedSettingsDropDownList";
        public string BrakeLimitPWMSlider => "com.renrito.Id.BrakeLimitPWMSlider";
        public string BrakePWMSlider => "com.renrito.Id.BrakePWMSlider";
        public string HasBatterySwitch => "com.renrito.Id.HasBatterySwitch";
        public string MaxReleasePWMSlider => "com.renrito.Id.MaxReleasePWMSlider";
        public string ReversePulseLengthSlider => "com.renrito.Id.ReversePulseLengthSlider";
        public string MotorBackingPicker => "com.renrito.Id.MotorBackingPicker";
        public string WriteSettingsButton => "com.renrito.Id.WriteSettingsButton";
    }
}
