/*
 * Automation identifiers for the PI clients list page. Three entries are forwarded from HomeCare's
 * DigitalKeyManagement ClientsPage, so editing a value there also changes the value here. PageId
 * is this page's own literal.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class ClientsListPage
    {
        public string SearchAllClientsBar => AutomationIds.HomeCare.DigitalKeyManagement.ClientsPage.SearchAllClientsBar;
        public string SearchLatestClientsBar => AutomationIds.HomeCare.DigitalKeyManagement.ClientsPage.SearchLatestClientsBar;
        /// <summary>
        /// Resolves through PI.DalviDexShared, not through HomeCare as the other pages do.
        /// </summary>
        public SharedResources.AutomationIds.DalviDexSharedUI.ClientItem ClientItem => AutomationIds.PI.DalviDexShared.ClientItem;
        /// <summary>
        /// Plain identifier, not a template; a lookup uses it as written.
        /// </summary>
        public string PageId => "com.renrito.Id.ClientsListPage";
        public string ChangeSegmentController => AutomationIds.HomeCare.DigitalKeyManagement.ClientsPage.ChangeSegmentController;
    }
}
