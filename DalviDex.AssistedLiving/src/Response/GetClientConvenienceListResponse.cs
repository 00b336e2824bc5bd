/*
 * Returns clients for the convenience list, starting from an empty collection instead of null.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Response
{
    public class GetClientConvenienceListResponse : AbstractResponse
    {
        public ClientCollection Clients { get; set; } = new ClientCollection();
    }
}
