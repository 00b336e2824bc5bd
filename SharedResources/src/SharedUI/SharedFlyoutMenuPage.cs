/*
 * Base flyout menu identifiers inherited by the PI and senior living flyout pages, so a value
 * changed here changes there as well.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class SharedFlyoutMenuPage
    {
        public string Page => "com.renrito.Id.FlyoutMenuPage";
        public string AboutButton => "com.renrito.Id.AboutButton";
        public string DeleteAllDataButton => "com.renrito.Id.DeleteAllDataButton";
        public string LogoutButton => "com.renrito.Id.LogoutButton";
        public string ReregisterButton => "com.renrito.Id.ReregisterButton";
        public string ResourceSegment => "com.renrito.Id.ResourceSegment";
        /// <summary>
        /// The value reads "UpdateAppButton", while the property says Upgrade; match the value.
        /// </summary>
        public string UpgradeAppButton => "com.renrito.Id.UpdateAppButton";
        public string TroubleshootingDropdown => "com.renrito.Id.TroubleshootingDropdown";
        public string ChangeLogLevelButton => "com.renrito.Id.ChangeLogLevelButton";
        /// <summary>
        /// One-argument template for each log level choice reached after ChangeLogLevelButton.
        /// </summary>
        public string LogLevelButton => "com.renrito.Id.ChangeLogLevel_{0}";
        public string HamburgerButton => "com.renrito.Id.HamburgerButton";
    }
}
