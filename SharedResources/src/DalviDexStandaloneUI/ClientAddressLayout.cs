/*
 * Gives one id pattern per client address, filled with one value.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ClientAddressLayout
    {
        public string Layout => "com.renrito.Id.ClientAddressLayout_{0}";
    }
}
