/*
 * Senior living splash page holder; it declares no identifiers.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class SplashPage
    {
    }
}
