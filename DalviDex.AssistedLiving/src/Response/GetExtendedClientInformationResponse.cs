/*
 * Bundles a client's addresses, comments and phone numbers in one result. Each collection starts
 * empty rather than null, so a handler can add to it directly without creating it first.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Response
{
    public class GetExtendedClientInformationResponse : AbstractResponse
    {
        public ClientAddressCollection ClientAddresses { get; set; } = new ClientAddressCollection();

        public ClientCommentCollection ClientComments { get; set; } = new ClientCommentCollection();

        public ClientPhoneNumberCollection ClientPhonenumbers { get; set; } = new ClientPhoneNumberCollection();
    }
}
