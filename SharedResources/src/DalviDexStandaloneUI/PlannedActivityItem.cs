/*
 * Gives one-value patterns for a planned activity row and its details.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class PlannedActivityItem
    {
        public string Item => "com.renrito.Id.PlannedActivityItem_{0}";
        public string Details => "com.renrito.Id.PlannedActivityDetails_{0}";
    }
}
