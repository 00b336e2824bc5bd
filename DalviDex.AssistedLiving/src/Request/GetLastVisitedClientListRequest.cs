using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.Request
{
    /// <summary>
    /// Gets the last visited client lists for the logged in employee.
    /// </summary>
    public class GetLastVisitedClientListRequest : AbstractGetClientConvenienceListRequest<GetClientConvenienceListResponse, IAssistedLivingSupportedCore>
    {
        public GetLastVisitedClientListRequest()
        {
            // Setting the list type here lets the inherited GetClientIdsConvenienceList read the
            // last-visited list rather than another convenience list.
            Type = ClientConvenienceListType.LastVisited;
        }

        /// <summary>
        /// Fetches last visited clients for the logged in Employee.
        /// </summary>
        /// <returns>A response containing last visited clients</returns>
        protected override async Task<GetClientConvenienceListResponse> ProcessRequest()
        {
            var clientRenritoIds = await GetClientIdsConvenienceList();

            ClientCollection clients = new ClientCollection();
            foreach (var clientRenritoId in clientRenritoIds)
            {
                // An ID with no matching client in the local database is skipped, so the result
                // can be shorter than the stored list.
                var client = await Core.AssistedLivingManager.Model.GetClientByObjectId(clientRenritoId);
                if (client != null)
                {
                    clients.Add(client);
                }
            }

            // The filter is applied after every client has been loaded, so each stored ID still
            // costs one lookup.
            ApplyClientFilter(clients);

            return new GetClientConvenienceListResponse
            {
                Clients = clients
            };
        }
    }
}
