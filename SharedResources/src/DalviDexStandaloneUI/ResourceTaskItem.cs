/*
 * Gives one-value patterns for a resource task row, both plain and selected.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ResourceTaskItem
    {
        public string Item => "com.renrito.Id.ResourceTaskItem_{0}";
        public string SelectedResourceTaskItem => "com.renrito.Id.SelectedResourceTaskItem_{0}";
    }
}
