/*
 * Format templates for client rows. Item takes one argument. Each icon template takes two: the
 * first goes inside the name and the second goes after the underscore.
 */
namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    public class ClientItem
    {
        public string Item => "com.renrito.Id.ClientItem_{0}";
        public string ClientMessageIcon => "com.renrito.Id.ClientItemClientMessage{0}Icon_{1}";
        public string BatteryStatusIcon => "com.renrito.Id.ClientItemBatteryStatus{0}Icon_{1}";
    }
}
