/*
 * Holds the retry and cancel button ids for a failed client message deletion.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class DeleteClientMessageErrorPopup
    {
        public string RetryButton => "com.renrito.Id.RetryFailedDeleteClientMessageButton";
        public string CancelButton => "com.renrito.Id.CancelFailedDeleteClientMessageButton";
    }
}
