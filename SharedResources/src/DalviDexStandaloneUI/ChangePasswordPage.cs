/*
 * Holds fixed ids for the change-password form: current, new and repeated password entries plus
 * the submit button, whose text equals FlyoutMenuPage.ChangePasswordButton.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ChangePasswordPage
    {
        public string Page => "com.renrito.Id.ChangePasswordPage";
        public string CurrentPasswordEntry => "com.renrito.Id.CurrentPasswordEntry";
        public string NewPasswordEntry => "com.renrito.Id.NewPasswordEntry";
        public string NewPasswordRepeatEntry => "com.renrito.Id.NewPasswordRepeatEntry";
        public string ChangePasswordButton => "com.renrito.Id.ChangePasswordButton";
    }
}
