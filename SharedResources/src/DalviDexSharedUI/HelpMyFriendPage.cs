/*
 * Identifier holder for the help-my-friend page; it declares no identifiers.
 */
namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    public class HelpMyFriendPage
    {
        
    }
}
