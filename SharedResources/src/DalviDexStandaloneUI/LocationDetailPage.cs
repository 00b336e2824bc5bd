/*
 * Gives the location detail screen its fixed page id and forwards DeviceControlItem to the shared
 * home care ids.
 */
using SharedResources.AutomationIds.DalviDexSharedUI;
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class LocationDetailPage
    {
        public string Page => "com.renrito.Id.LocationDetailPage";
        public DeviceControlItem DeviceControlItem => AutomationIds.HomeCare.DalviDexShared.DeviceControlItem;
    }
}
