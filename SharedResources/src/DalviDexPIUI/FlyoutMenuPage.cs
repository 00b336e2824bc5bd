/*
 * PI flyout menu: it inherits every shared flyout menu identifier and adds the help-a-friend
 * button.
 */
using SharedResources.AutomationIds.SharedUI;

namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class FlyoutMenuPage : SharedFlyoutMenuPage
    {

        public string HelpAFriendButton => "com.renrito.Id.HelpAFriendButton";
    }
}
