/*
 * Collection type for LockBlacklist objects with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockBlacklistCollection : IdentifiableObjectCollection<LockBlacklist>
    {
    }
}
