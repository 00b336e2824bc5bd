/*
 * Gives one id pattern per client phone number, filled with one value.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ClientPhoneNumberLayout
    {
        public string Layout => "com.renrito.Id.ClientPhoneNumberLayout_{0}";
    }
}
