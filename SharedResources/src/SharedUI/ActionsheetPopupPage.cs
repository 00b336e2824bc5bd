/*
 * Identifiers for a generic action sheet. LockControlFailedActionsheetQuestionPopupPage inherits
 * these and adds its own options.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class ActionsheetPopupPage
    {
        public string Page => "com.renrito.Id.ActionsheetPopupPage";
        public string Header => "com.renrito.Id.ActionsheetPopupPageHeader";
        public string Description => "com.renrito.Id.ActionsheetPopupPageDescription";
        public string Cancel => "com.renrito.Id.ActionsheetCancel";
    }
}
