/*
 * Internal record holding a lock id, text content and an integer version.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal class KeyFile : IdentifiableObject
    {
        public string LockId { get; set; } = string.Empty;

        public string Content { get; set; } = string.Empty;

        public int Version { get; set; }
    }
}
