/*
 * Supplies the id strings for the detail screen of a single lock. Most are fixed action-button
 * ids; there is also one serial-number template and two properties forwarded to the shared home
 * care ids.
 */
using SharedResources.AutomationIds.DalviDexSharedUI;
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class LocksmithDetailPage
    {
        /// <summary>
        /// The value spells LockSmith with a capital S, unlike the class name. Any lookup needs
        /// that exact casing.
        /// </summary>
        public string Page => "com.renrito.Id.LockSmithDetailPage";
        /// <summary>
        /// The value ends in LockSoftwareVersion, without the Info of the property name.
        /// </summary>
        public string LockSoftwareVersionInfo => "com.renrito.Id.LockSoftwareVersion";
        /// <summary>
        /// Format this with a serial number, e.g. "123" gives
        /// "com.renrito.Id.LockSerialNumber_123".
        /// </summary>
        public string LockSerialNumberInfo => "com.renrito.Id.LockSerialNumber_{0}";
        public string LockSettingsButton => "com.renrito.Id.LockSettingsButton";
        public string ChangeBatteryButton => "com.renrito.Id.ChangeBatteryButton";
        public string BatteryDepassivationButton => "com.renrito.Id.BatteryDepassivationButton";
        public string UpgradeFirmwareButton => "com.renrito.Id.UpgradeFirmwareButton";
        public string FactoryResetLockButton => "com.renrito.Id.FactoryResetLockButton";
        public string ReferenceDriveButton => "com.renrito.Id.ReferenceDriveButton";
        public string BatteryChangeTestLockPopup => "com.renrito.Id.BatteryChangeTestLockPopup";
        public DeviceControlItem DeviceControlItem => AutomationIds.HomeCare.DalviDexShared.DeviceControlItem;
        public LockAccessDeniedByScheduleLayout LockAccessDeniedByScheduleLayout => AutomationIds.HomeCare.DalviDexShared.LockAccessDeniedByScheduleLayout;
    }
}
