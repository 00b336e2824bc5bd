/*
 * Holds the identifier a test uses to find the PI splash page.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class SplashPage
    {
        public string PageId => "com.renrito.Id.SplashPage";
    }
}
