/*
 * An identifiable key record holding a lock id, which is empty by default, plus access creation
 * and expiry times.
 */
using SharedCore.Model;
using System;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockKey : IdentifiableObject
    {
        internal string LockId { get; set; } = string.Empty;
        internal DateTime AccessesCreatedAt { get; set; }
        internal DateTime AccessesExpiresAt { get; set; }
    }
}
