/*
 * Holds the single fixed id of the default page.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class DefaultPage
    {
        public string Page => "com.renrito.Id.DefaultPage";
    }
}
