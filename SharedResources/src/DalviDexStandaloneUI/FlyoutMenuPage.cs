/*
 * Adds this app's flyout menu button ids to those inherited from SharedFlyoutMenuPage; all six are
 * fixed strings.
 */
using SharedResources.AutomationIds.SharedUI;

namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class FlyoutMenuPage : SharedFlyoutMenuPage
    {
        public string SyncDataButton => "com.renrito.Id.SyncDataButton";
        public string ScreenLockButton => "com.renrito.Id.ScreenLockButton";
        /// <summary>
        /// This has the same text as ChangePasswordPage.ChangePasswordButton.
        /// </summary>
        public string ChangePasswordButton => "com.renrito.Id.ChangePasswordButton";
        public string HelpAFriendButton => "com.renrito.Id.HelpAFriendButton";
        public string CheckServerConnectionButton => "com.renrito.Id.CheckServerConnectionButton";
        public string ReportProblemButton => "com.renrito.Id.ReportProblemButton";
    }
}
