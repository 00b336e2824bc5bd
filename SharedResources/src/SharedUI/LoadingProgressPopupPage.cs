/*
 * Identifiers for the loading progress popup: the page, its message and its cancel button.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class LoadingProgressPopupPage
    {
        public string Page => "com.renrito.Id.LoadingProgressPopupPage";
        public string LoadingMessage => "com.renrito.Id.LoadingProgressPopupPageLoadingMessage";
        public string CancelButton => "com.renrito.Id.LoadingProgressPopupPageCancelButton";
    }
}
