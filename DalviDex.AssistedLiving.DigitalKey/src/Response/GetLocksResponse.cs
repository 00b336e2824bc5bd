/*
 * Result carrying a LockCollection that starts as an empty collection rather than null.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class GetLocksResponse : AbstractResponse
    {
        public LockCollection Locks { get; set; } = new LockCollection();
    }
}
