/*
 * Holds the identifier a test uses to find the PI main page.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class MainPage
    {
        public string PageId => "com.renrito.Id.MainPage";
    }
}
