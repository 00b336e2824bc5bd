using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Base class for requests to get lock entities.
    /// </summary>
    public abstract class AbstractGetLocksRequest : AbstractLoggedInRequest<GetLocksResponse, IDigitalKeySupportedCore>
    {
    }
}
