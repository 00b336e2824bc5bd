/*
 * Holds fixed ids for the screen lock page; its password and login ids equal those on LoginPage.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ScreenLockPage
    {
        public string Page => "com.renrito.Id.ScreenLockPage";
        public string PasswordInput => "com.renrito.Id.PasswordInput";
        public string LogoutButton => "com.renrito.Id.LogoutButton";
        public string InfoButton => "com.renrito.Id.InfoButton";
        public string LoginButton => "com.renrito.Id.LoginButton";
    }
}
