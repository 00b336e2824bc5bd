/*
 * Identifiers for the PI selected client page. It mixes its own literals with entries forwarded
 * from HomeCare for the device controls and the manage-locks button.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class SelectedClientPage
    {
        /// <summary>
        /// Format template with one placeholder: string.Format with 7 gives
        /// "com.renrito.Id.SelectedClientPage_7".
        /// </summary>
        public string PageId => "com.renrito.Id.SelectedClientPage_{0}";
        public string BluetoothTagArrivalButton => "com.renrito.Id.BluetoothTagArrivalButton";
        public string BluetoothTagDepartureButton => "com.renrito.Id.BluetoothTagDepartureButton";
        /// <summary>
        /// The value ends in "Layout", unlike the property name; match the value exactly as
        /// written.
        /// </summary>
        public string ClientNoDevices => "com.renrito.Id.ClientNoDevicesLayout";
        public SharedResources.AutomationIds.DalviDexSharedUI.DeviceControlItem DeviceControlItem => AutomationIds.HomeCare.DalviDexShared.DeviceControlItem;
        public string ManageLocksButton => AutomationIds.HomeCare.DigitalKeyManagement.ClientDetailPage.ManageLocksButton;
    }
}
