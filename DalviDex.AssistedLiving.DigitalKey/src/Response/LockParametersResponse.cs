/*
 * Lock session result carrying the lock's parameter configuration and properties, both publicly
 * settable, next to the inherited fields.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class LockParametersResponse : AbstractB3fotaLockSessionResponse
    {
        public LockParametersConfiguration LockParametersConfiguration { get; set; } 
        public LockProperties LockProperties { get; set; }
    }
}
