/*
 * Popup page holder; it declares no identifiers.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class AbstractpopupPage
    {

    }
}
