/*
 * Supplies the fixed id strings for the clients list screen and forwards ClientItem to
 * AutomationIds.HomeCare, which is read again on every access.
 */
using SharedResources.AutomationIds.DalviDexSharedUI;
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ClientsPage
    {
        public string Page => "com.renrito.Id.ClientsPage";
        public string ChangeSegmentController => "com.renrito.Id.ChangeClientsSegment";
        public string SearchAllClientsBar => "com.renrito.Id.SearchAllClientsBar";
        public string SearchLatestClientsBar => "com.renrito.Id.SearchLatestClientsBar";
        /// <summary>
        /// The value names locks, not devices, and equals LocksmithStartPage.SearchButton.
        /// </summary>
        public string SearchDevicesButton => "com.renrito.Id.SearchLocksButton";
        public ClientItem ClientItem => AutomationIds.HomeCare.DalviDexShared.ClientItem;
    }
}
