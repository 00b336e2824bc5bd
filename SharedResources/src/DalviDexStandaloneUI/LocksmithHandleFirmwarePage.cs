/*
 * Adds a page id and a one-argument delete-button template to the inherited firmware list ids.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class LocksmithHandleFirmwarePage : FirmwarePage
    {
        public string Page => "com.renrito.Id.LocksmithHandleFirmwarePage";
        public string DeleteButton => "com.renrito.Id.FirmwareTemplate_DeleteButton_{0}";
    }
}
