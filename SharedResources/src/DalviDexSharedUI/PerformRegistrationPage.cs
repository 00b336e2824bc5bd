/*
 * Holds the registration page identifier; its value reads RegistrationPopupPage.
 */
namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    public class PerformRegistrationPage
    {
        public string Page => "com.renrito.Id.RegistrationPopupPage";
    }
}
