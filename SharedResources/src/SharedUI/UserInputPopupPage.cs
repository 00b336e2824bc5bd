namespace SharedResources.AutomationIds.SharedUI
{
    /// <summary>
    /// These values do not start with the com.renrito.Id prefix used elsewhere. Match them exactly
    /// as written.
    /// </summary>
    public class UserInputPopupPage
    {
        public string Page => "AutomationIds.Shared.UserInputPopupPage";
        public string Header => "AutomationIds.Shared.UserInputPopupPage.Header";
        public string Description => "AutomationIds.Shared.UserInputPopupPage.Description";
        public string OkayButton => "AutomationIds.Shared.UserInputPopupPage.OkayButton";
        public string CancelButton => "AutomationIds.Shared.UserInputPopupPage.CancelButton";
        public string Entry => "AutomationIds.Shared.UserInputPopupPage.Entry";
    }
}
