/*
 * Senior living flyout menu: it inherits every shared flyout identifier and adds the ward change
 * button, its blocked popup and the network info button.
 */
using SharedResources.AutomationIds.SharedUI;

namespace SharedResources.AutomationIds.PH6000UI
{
    public class FlyoutMenuPage : SharedResources.AutomationIds.SharedUI.SharedFlyoutMenuPage
    {
        public string ChangeWardsBlockedPopup => "com.renrito.Id.ChangeWardsBlockedPopup";
        public string ChangeWardsButton => "com.renrito.Id.ChangeWardsButton";
        public string NetworkInfoButton => "com.renrito.Id.NetworkInfoButton";
    }
}
