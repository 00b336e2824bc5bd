using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Base class for requests to get medicine cabinet entities.
    /// </summary>
    public abstract class AbstractGetMedicineCabinetsRequest : AbstractLoggedInRequest<GetMedicineCabinetsResponse, IDigitalKeySupportedCore>
    {
	    
    }
}
