/*
 * Gives the PI location detail page the device control item templates by forwarding the HomeCare
 * shared instance.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class LocationDetailPage
    {
        public SharedResources.AutomationIds.DalviDexSharedUI.DeviceControlItem DeviceControlItem => AutomationIds.HomeCare.DalviDexShared.DeviceControlItem;

    }
}
