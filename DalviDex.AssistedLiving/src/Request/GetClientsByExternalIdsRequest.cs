/*
 * Finds the clients whose ExternalId appears in a given list by loading every client from the
 * model and filtering them in memory, and logs the requested and matched counts.
 */
using System;
using System.Linq;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using System.Collections.Generic;
using SharedResources.Resources;
using SharedCore.Logging;
using System.Threading.Tasks;

#pragma warning disable 1591
namespace DalviDex.AssistedLiving.Request
{
    public class GetClientsByExternalIdsRequest : AbstractGetClientsRequest<GetClientsResponse, IAssistedLivingSupportedCore>
    {
        private readonly string DEBUG_TAG = "GetClientsByExternalIdsRequest";

        public List<string> ExternalIds { get; set; } = new List<string>();

        protected override async Task<GetClientsResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, $"Attempting to find {ExternalIds.Count} client by ids");
            var response = new GetClientsResponse
            {
                Clients = new ClientCollection()
            };

            var allClients = await Core.AssistedLivingManager.Model.GetAllClients();

            // Contains on a List is a linear scan, so the filter costs the number of clients times
            // the number of ids. Duplicate ids in ExternalIds do not duplicate matches, because
            // each client is tested only once.
            List<Client> clients = allClients.FindAll(x => ExternalIds.Contains(x.ExternalId));

            response.Clients.AddRange(clients);

            Logger.Info(DEBUG_TAG, $"Found {clients.Count}/{ExternalIds.Count} Clients with ExternalId, Total Clients: {allClients.Count}");

            return response;
        }
    }
}
#pragma warning restore 1591
