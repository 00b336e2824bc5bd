/*
 * Reference drive result that adds nothing to the inherited session fields.
 */
using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class LockReferenceDriveResponse : AbstractB3fotaLockSessionResponse
    {
    }
}
