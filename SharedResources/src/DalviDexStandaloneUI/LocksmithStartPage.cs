/*
 * Supplies the fixed ids for the locksmith start screen and creates its own list-item id objects
 * once for each instance.
 */
using SharedResources.AutomationIds.SharedUI;
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class LocksmithStartPage
    {
        public string Page => "com.renrito.Id.LocksmithStartPage";
        public string DisconnectedLocksList => "com.renrito.Id.DisconnectedLocksList";
        public string SearchLocksList => "com.renrito.Id.SearchLocksList";
        public string SegmentController => "com.renrito.Id.LocksmithSegmentController";
        /// <summary>
        /// Holds the same value as ClientsPage.SearchDevicesButton, so the search buttons on both
        /// screens carry one id.
        /// </summary>
        public string SearchButton => "com.renrito.Id.SearchLocksButton";
        public RenritoMixedListItem RenritoMixedListItem { get; } = new RenritoMixedListItem();
        public LockItem LockItem { get; } = new LockItem();
    }
}
