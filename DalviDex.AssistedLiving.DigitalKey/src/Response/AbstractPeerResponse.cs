/*
 * Empty base for peer responses, adding nothing to AbstractResponse.
 */
using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class AbstractPeerResponse : AbstractResponse
    {
    }
}
