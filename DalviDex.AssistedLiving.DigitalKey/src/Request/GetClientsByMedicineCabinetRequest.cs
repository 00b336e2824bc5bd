/*
 * Gets the current user's groups and checks whether any of them is mapped to the requested
 * medicine cabinet. Only if one is does it load each client mapped to that cabinet by object id.
 * The clients then go through RemoveUnauthorizedClients and ApplyClientFilter and are sorted by
 * full name. Without a group mapping the response carries an empty collection.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;

#endregion

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Lists the residents mapped to one medicine cabinet that the current user may view, but only
    /// when one of the current user's groups is mapped to that cabinet.
    /// </summary>
    public class GetClientsByMedicineCabinetRequest : AbstractGetClientsRequest<GetClientsResponse, IDigitalKeySupportedCore>
    {
        /// <summary>
        /// Defaults to an empty string, so a request sent without an id is checked against an empty
        /// cabinet id rather than null.
        /// </summary>
        public string MedicineCabinetId { get; set; } = string.Empty;

        protected override async Task<GetClientsResponse> ProcessRequest()
        {
            var clients = new ClientCollection();
            // Groups are fetched with the current user's id passed as the resource, and their
            // object ids feed the cabinet mapping check below.
            var groups = await Core.AssistedLivingManager.Model.GetGroupsForResource(
                Core.AssistedLivingManager.Authorization.CurrentUserId);

            var groupIds = groups.Select(g => g.ObjectId).ToList();

            var hasGroupMedicineCabinetMapping =
                await Core.DigitalKeyManager.Model.HasGroupMedicineCabinetMapping(groupIds, MedicineCabinetId);

            // When no group is mapped, every client lookup is skipped and an empty Clients
            // collection is returned rather than an error.
            if (hasGroupMedicineCabinetMapping)
            {
                var clientMedicineCabinetMappings =
                    await Core.DigitalKeyManager.Model.GetClientMedicineCabinetMappingsByMedicineCabinetId(
                        MedicineCabinetId);

                var foundClients = new ClientCollection();

                foreach (var clientMedicineCabinetMapping in clientMedicineCabinetMappings)
                {
                    var foundClient =
                        await Core.AssistedLivingManager.Model.GetClientByObjectId(clientMedicineCabinetMapping
                            .ClientId);

                    // Mappings whose ClientId resolves to no client are skipped, so the result can
                    // be shorter than the mapping list.
                    if (foundClient != null)
                    {
                        clients.Add(foundClient);
                    }
                }

                clients.AddRange(foundClients);

                // Authorization removal runs before filtering and sorting, so both only work on
                // clients the user may see.
                await RemoveUnauthorizedClients(clients);
                ApplyClientFilter(clients);

                clients.Sort((b1, b2) => string.Compare(b1.Fullname, b2.Fullname, StringComparison.CurrentCulture));
            }

            return new GetClientsResponse
            {
                Clients = clients
            };
        }
    }
}
