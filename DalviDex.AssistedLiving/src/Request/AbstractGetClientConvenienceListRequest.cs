/*
 * Base for requests that fetch the current user's stored list of client IDs, chosen by the Type a
 * subclass sets before calling GetClientIdsConvenienceList; the model's task is returned without
 * being awaited.
 */
using SharedCore.Request;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Model;
using SharedCore.Response;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace DalviDex.AssistedLiving.Request;

public abstract class AbstractGetClientConvenienceListRequest<R, C> : AbstractFilterableClientsRequest<R, C>
    where R : AbstractResponse
    where C : IAssistedLivingSupportedCore
{
    protected ClientConvenienceListType Type { get; set; }

    protected AbstractGetClientConvenienceListRequest() : base()
    {
    }

    protected Task<List<string>> GetClientIdsConvenienceList()
    {
        return Core.AssistedLivingManager.Model.GetClientIDsConvenienceList(Core.AssistedLivingManager.Authorization.CurrentUserId, Type);
    }
}
