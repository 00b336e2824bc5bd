/*
 * Action sheet shown after a lock control fails. It inherits the page, header, description and
 * cancel identifiers and adds the more-info and retry options.
 */
using SharedResources.AutomationIds.SharedUI;

namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    public class LockControlFailedActionsheetQuestionPopupPage : ActionsheetPopupPage
    {
        public string MoreInfo => "com.renrito.Id.Actionsheet_MoreInfo";
        public string Retry => "com.renrito.Id.Actionsheet_Retry";
    }
}
