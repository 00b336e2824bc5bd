/*
 * Identifiers for the senior living login page: credential inputs, buttons and two version warning
 * popups.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class LoginPage
    {
        /// <summary>
        /// The value is "RenritoLoginPage", not "LoginPage".
        /// </summary>
        public string Page => "com.renrito.Id.RenritoLoginPage";
        public string UsernameInput => "com.renrito.Id.UsernameInput";
        public string PasswordInput => "com.renrito.Id.PasswordInput";
        public string LoginButton => "com.renrito.Id.LoginButton";
        public string LoginInformationButton => "com.renrito.Id.LoginInformationButton";
        public string DeprecatedVersionWarningPopup => "com.renrito.Id.DeprecatedVersionWarningPopup";
        public string ObsoleteVersionPopup => "com.renrito.Id.ObsoleteVersionPopup"; 
    }
}
