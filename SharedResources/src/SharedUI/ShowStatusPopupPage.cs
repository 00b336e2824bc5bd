/*
 * Holds the identifier of the status popup page.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class ShowStatusPopupPage
    {
        public string Page => "com.renrito.Id.StatusPopupPage";
    }
}
