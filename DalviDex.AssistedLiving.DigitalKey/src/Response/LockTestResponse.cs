/*
 * Lock test result that adds no members to AbstractResponse.
 */
using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class LockTestResponse : AbstractResponse
    {
    }
}
