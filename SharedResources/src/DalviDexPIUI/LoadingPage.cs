/*
 * Holds the identifier a test waits on to find the PI loading page.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class LoadingPage
    {
        public string PageId => "com.renrito.Id.LoadingPage";
    }
}
