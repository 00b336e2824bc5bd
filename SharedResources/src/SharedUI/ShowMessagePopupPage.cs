/*
 * Holds the close button identifier of the message popup.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class ShowMessagePopupPage
    {
        public string CloseButton => "com.renrito.Id.ShowMessagePopupCloseButton";
    }
}
