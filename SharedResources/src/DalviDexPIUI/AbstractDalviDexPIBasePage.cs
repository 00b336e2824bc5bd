/*
 * Identifier holder for the PI base page; it declares no identifiers, and DigitalKeyManagementPI
 * exposes one instance of it.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class AbstractDalviDexPIBasePage
    {
        
    }
}
