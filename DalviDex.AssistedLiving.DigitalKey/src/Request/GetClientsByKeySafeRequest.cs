/*
 * Collects the clients mapped to one key safe, drops those the base request removes or filters
 * out, and returns them sorted by full name.
 */
using SharedCore.Logging;
using System.Threading.Tasks;

using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class GetClientsByKeySafeRequest : AbstractGetClientsRequest<GetClientsResponse, IDigitalKeySupportedCore>
    {
        public string KeySafeId { get; set; } = string.Empty;

        protected override async Task<GetClientsResponse> ProcessRequest()
        {
            var clients = new ClientCollection();
            var keySafeMappings = await Core.DigitalKeyManager.Model.GetClientKeySafeMappingsByKeySafeId(KeySafeId);

            foreach(var keySafeMapping in keySafeMappings)
            {
                // Each mapping needs its own client lookup, and a mapping whose client is not
                // found is skipped rather than failing the request.
                var client = await Core.AssistedLivingManager.Model.GetClientByObjectId(keySafeMapping.ClientId);

                if(client != null)
                {
                    clients.Add(client);
                }
            }

            // Both base-class steps run on the gathered collection before sorting, so the order
            // only covers clients that remain.
            await RemoveUnauthorizedClients(clients);
            ApplyClientFilter(clients);
            // Names are compared with current-culture rules, so the order can change with the
            // device locale.
            clients.Sort((b1, b2) => string.Compare(b1.Fullname, b2.Fullname, System.StringComparison.CurrentCulture));

            return new GetClientsResponse()
            {
                Clients = clients
            };
        }
    }
}
