/*
 * Identifiers for the firmware upgrade popup: its complete and cancel buttons, three lock light
 * answer buttons and the device control item templates.
 */
namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    public class PerformFirmwareUpgradePopup
    {
        public string Popup => "com.renrito.Id.PerformFirmwareUpgradePopup";
        public string CompleteButton => "com.renrito.Id.PerformFirmwareUpgradeCompleteButton";
        public string CancelButton => "com.renrito.Id.PerformFirmwareUpgradeCancelButton";
        /// <summary>
        /// The three light buttons carry a "Lock" prefix in their values, not
        /// "PerformFirmwareUpgrade".
        /// </summary>
        public string SolidLightButton => "com.renrito.Id.LockSolidLightButton";
        public string NoLightButton => "com.renrito.Id.LockNoLightButton";
        public string UnknownLightButton => "com.renrito.Id.LockUnknownLightButton";
        /// <summary>
        /// Forwarded from HomeCare; Item needs two format arguments before lookup.
        /// </summary>
        public DeviceControlItem DeviceControlItem => AutomationIds.HomeCare.DalviDexShared.DeviceControlItem;
    }
}
