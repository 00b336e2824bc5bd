/*
 * Returns the holders of one Renrito object, named by RenritoObjectId and Type, as clients. They
 * then pass through authorization removal and the client filter and are sorted by full name. Both
 * properties are protected, so only this class or a subclass can assign them.
 */
#region

using System;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;

#endregion

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class GetClientsByRenritoObjectRequest : AbstractGetClientsRequest<GetClientsResponse, IDigitalKeySupportedCore>
    {
        protected RenritoObjectType Type { get; set; }

        protected string RenritoObjectId { get; set; } = string.Empty;

        protected override async System.Threading.Tasks.Task<GetClientsResponse> ProcessRequest()
        {
            var clients = new ClientCollection();

            // The call is typed to Client and ClientCollection, so holders come back directly as
            // clients without conversion.
            clients.AddRange(await Core.DigitalKeyManager.Model
                .GetRenritoObjectHoldersForRenritoObject<Client, ClientCollection>(RenritoObjectId, Type));

            await RemoveUnauthorizedClients(clients);
            ApplyClientFilter(clients);

            // Current-culture comparison means the order follows the user's locale rules.
            clients.Sort((b1, b2) => string.Compare(b1.Fullname, b2.Fullname, StringComparison.CurrentCulture));

            return new GetClientsResponse
            {
                Clients = clients
            };
        }
    }
}
