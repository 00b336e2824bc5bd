/*
 * Holds the identifier of the custom tabbed page.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class RenritoCustomTabbedPage
    {
        public string Page => "com.renrito.Id.RenritoCustomTabbedPage";
    }
}
