/*
 * Loads clients from the local model, either all of them or those matching the trimmed search
 * filter, passes the collection to RemoveUnauthorizedClients, then sorts what remains by full name
 * and returns it in a response.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Logging;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.Request
{
    /// <summary>
    /// Fetches all Clients in the local DB.
    /// </summary>
    public class GetClientsRequest : AbstractGetClientsRequest<GetClientsResponse, IAssistedLivingSupportedCore>
    {
        /// <summary>
        /// Tag for logging.
        /// </summary>
        private readonly string DEBUG_TAG = "GetClientsRequest";

        /// <summary>
        /// Gets all clients for the current logged in Employee.
        /// </summary>
        protected override async Task<GetClientsResponse> ProcessRequest()
        {
            ClientCollection clients;
            // A whitespace-only filter is not empty, so it still takes the filter branch and is
            // trimmed to an empty string.
            if (String.IsNullOrEmpty(ClientSearchFilter))
            {
                clients = await Core.AssistedLivingManager.Model.GetAllClients();
            }
            else
            {
                clients = await Core.AssistedLivingManager.Model.GetClientByFilter(ClientSearchFilter.Trim());
            }
            Logger.Info(DEBUG_TAG, $"Got {clients.Count} clients from DB", "ProcessRequest", 21);

            await RemoveUnauthorizedClients(clients);

            Logger.Info(DEBUG_TAG, $"Sorting {clients.Count} clients", "ProcessRequest", 27);
            // A culture-aware compare puts "anna" before "Zoe", whereas an ordinal compare would
            // put "Zoe" first because uppercase letters have lower character codes.
            clients.Sort((b1, b2) => string.Compare(b1.Fullname, b2.Fullname, StringComparison.CurrentCulture));

            Logger.Info(DEBUG_TAG, $"Sorting {clients.Count} clients done", "ProcessRequest", 29);

            return new GetClientsResponse
            {
                Clients = clients
            };
        }

    }
}
