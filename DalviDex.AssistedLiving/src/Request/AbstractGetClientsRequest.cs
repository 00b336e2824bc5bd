/*
 * Adds nothing beyond the inherited name filtering and authorization pruning, serving as a common
 * base for client-fetching requests.
 */
using SharedCore.Request;
using DalviDex.AssistedLiving.Model;
using SharedCore.Response;

namespace DalviDex.AssistedLiving.Request;

public abstract class AbstractGetClientsRequest<R, C>
    : AbstractFilterableClientsRequest<R, C>
    where R : AbstractResponse
    where C : IAssistedLivingSupportedCore
{
    protected AbstractGetClientsRequest() : base()
    {
    }
}
