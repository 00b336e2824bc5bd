/*
 * Identifiers for the software update page and its update-now and update-later buttons.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class SoftwareUpdatePage
    {
        public string Page => "com.renrito.Id.SoftwareUpdatePage";
        public string UpdateNowButton => "com.renrito.Id.SoftwareUpdateNowButton";
        public string UpdateLaterButton => "com.renrito.Id.SoftwareUpdateLaterButton";
    }
}
