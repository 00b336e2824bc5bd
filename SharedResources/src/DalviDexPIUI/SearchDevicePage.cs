/*
 * Identifiers for the PI device search page; the search button is forwarded from HomeCare's
 * clients page.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class SearchDevicePage
    {
        public string PageId => "com.renrito.Id.SearchDevicePage";
        public string SearchDevicesButton => AutomationIds.HomeCare.DigitalKeyManagement.ClientsPage.SearchDevicesButton;
    }
}
