/*
 * Shared about page identifiers; the PH6000 AboutPage inherits both.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class AboutPage
    {
        public string Page => "com.renrito.Id.AboutPage";
        public string AdvancedDropdown => "com.renrito.Id.AdvancedDropdown";
    }
}
