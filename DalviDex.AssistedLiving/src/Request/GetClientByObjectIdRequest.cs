/*
 * Looks up a single client by its object id and wraps the result in a client collection, so
 * callers get a collection holding either one client or none.
 */
using System;
using DalviDex.AssistedLiving.Exceptions;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using SharedResources.Resources;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.Request
{
    public class GetClientByObjectIdRequest : AbstractGetClientsRequest<GetClientsResponse, IAssistedLivingSupportedCore>
    {
        public string ClientId { get; set; } = string.Empty;

        protected override async Task<GetClientsResponse> ProcessRequest()
        {
            var client = await Core.AssistedLivingManager.Model.GetClientByObjectId(ClientId);
            // A null lookup result is not treated as an error. It falls through to the empty
            // collection returned below.
            if (client != null)
            {
                return new GetClientsResponse
                {
                    Clients = new ClientCollection()
                    {
                        client
                    }
                };
            }
            

            return new GetClientsResponse
            {
                Clients = new ClientCollection()
            };
        }
    }
}
