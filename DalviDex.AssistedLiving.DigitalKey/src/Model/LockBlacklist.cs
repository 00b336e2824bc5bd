/*
 * Record holding a lock id, text content and an integer version.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockBlacklist : IdentifiableObject
    {
        internal string LockId { get; set; } = string.Empty;

        internal string Content { get; set; } = string.Empty;

        internal int Version { get; set; }
    }
}
