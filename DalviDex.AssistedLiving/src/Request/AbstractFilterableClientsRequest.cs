/*
 * Narrows a caller-supplied client list in place: ApplyClientFilter keeps clients whose full name
 * contains the search text, and RemoveUnauthorizedClients keeps only clients mapped to one of the
 * current user's groups. Both change the list they are given, return nothing new and log the count
 * before and after. The authorization pass awaits one lookup for the user's groups and then one
 * mapping lookup per group, one after another.
 */
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Request;

public abstract class AbstractFilterableClientsRequest<R, C>
    : AbstractLoggedInRequest<R, C>
    where R : AbstractResponse
    where C : IAssistedLivingSupportedCore
{
    private readonly string DEBUG_TAG = "AbstractFilterableClientsRequest";

    /// <summary>
    /// Blank or whitespace-only text turns the name filter off, and the empty default keeps it off
    /// until a caller sets it.
    /// </summary>
    public string ClientSearchFilter { get; set; } = string.Empty;

    protected AbstractFilterableClientsRequest() : base()
    {

    }

    protected void ApplyClientFilter<T>(List<T> clients) where T : Client
    {
        Logger.Info(DEBUG_TAG, string.Format("Applying client filter for {0} clients", clients.Count));
        if (!string.IsNullOrWhiteSpace(ClientSearchFilter))
        {
            // Lower-casing both sides makes this a case-insensitive substring match; e.g. filter
            // "ann" keeps "Joanna Smith" and removes "Peter Lee".
            clients.RemoveAll(client => !client.Fullname.ToLower().Contains(ClientSearchFilter.ToLower()));
        }
       

        Logger.Info(DEBUG_TAG, string.Format("Applying client filter for {0} clients done", clients.Count));
    }

    protected async Task RemoveUnauthorizedClients<T>(List<T> clients) where T : Client
    {
        Logger.Info(DEBUG_TAG, string.Format("Removing unauthorized clients from {0} clients", clients.Count));

        // How to? 
        // 1. Get groups for current resource
        // 2. Get mappings from groups
        // 3. Get all distinct ClientID's
        // 4. Remove where ClientID = mapped ClientID

        var resourceGroups = await Core.AssistedLivingManager.Model.GetGroupsForResource(Core.AssistedLivingManager.Authorization.CurrentUserId);
        
        Logger.Info(DEBUG_TAG, string.Format("Removing unauthorized Step 1 ResourceGroups {0} Done", resourceGroups.Count));

        var mappings = new GroupClientMappingCollection();

        foreach (var group in resourceGroups)
        {
            var result = await Core.AssistedLivingManager.Model.GetClientGroupMappingsByGroup(group.ObjectId);
            mappings.AddRange(result);
        }

        Logger.Info(DEBUG_TAG, string.Format("Removing unauthorized Step 2 mappings {0} Done", mappings.Count));

        // A set gives fast lookups in the removal loop, and a client mapped through several groups
        // is counted once.
        var mappedClientIDs = new HashSet<string>(mappings.Select(map => map.ClientId).Distinct());

        Logger.Info(DEBUG_TAG, string.Format("Removing unauthorized Step 3 mappedClientIDs {0} Done", mappedClientIDs.Count));

        for (var i = 0; i < clients.Count; i++)
        {
            var client = clients.ElementAt(i);

            if (!mappedClientIDs.Contains(client.ObjectId))
            {
                // Stepping i back after RemoveAt revisits the slot the next element shifted into,
                // so no client is skipped; e.g. removing index 2 of five moves the old index 3
                // down to 2.
                clients.RemoveAt(i);
                i--;
            }
        }

        Logger.Info(DEBUG_TAG, string.Format("Removing unauthorized Step 4  Done", clients.Count));

        Logger.Info(DEBUG_TAG, string.Format("Unauthorized clients removed from {0} clients", clients.Count));
    }
}
