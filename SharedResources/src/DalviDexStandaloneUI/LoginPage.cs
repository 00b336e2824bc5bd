/*
 * Holds fixed ids for the login page, its inputs and buttons, and two version warning popups.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class LoginPage
    {
        /// <summary>
        /// Holds the word Renrito, unlike the other page ids.
        /// </summary>
        public string Page => "com.renrito.Id.RenritoLoginPage";
        public string UsernameInput => "com.renrito.Id.UsernameInput";
        /// <summary>
        /// This has the same text as ScreenLockPage.PasswordInput; LoginButton likewise matches
        /// ScreenLockPage.LoginButton.
        /// </summary>
        public string PasswordInput => "com.renrito.Id.PasswordInput";
        public string LoginButton => "com.renrito.Id.LoginButton";
        public string LoginInformationButton => "com.renrito.Id.LoginInformationButton";
        public string DeprecatedVersionWarningPopup => "com.renrito.Id.DeprecatedVersionWarningPopup";

        public string ObsoleteVersionPopup => "com.renrito.Id.ObsoleteVersionPopup";
    }
}
