/*
 * Data holder tying an index and a lock key id to text content.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class AccessItem : BaseObject
    {
        internal int AccessItemIndex { get; set; }

        internal string LockKeyId { get; set; } = string.Empty;

        internal string Content { get; set; } = string.Empty;
    }
}
