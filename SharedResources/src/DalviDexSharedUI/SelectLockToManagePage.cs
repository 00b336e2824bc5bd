/*
 * Identifiers for the lock selection page. LockItem is forwarded from the shared LockItem, whose
 * Item template takes one argument.
 */
using SharedResources.AutomationIds.SharedUI;

namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    public class SelectLockToManagePage
    {
        public string Page => "com.renrito.Id.SelectLockToManagePage";

        public SharedResources.AutomationIds.SharedUI.LockItem LockItem => AutomationIds.Shared.LockItem;
    }
}
