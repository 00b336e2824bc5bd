/*
 * Returns a client collection, which starts empty instead of null until assigned.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Response
{
    public class GetClientsResponse : AbstractResponse
    {
        public ClientCollection Clients { get; set; } = new ClientCollection();
    }
}
