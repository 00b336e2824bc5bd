/*
 * Body parsed by GetLockKeys and GetLockKeysDisconnected.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Lock keys with their accesses.
    /// </summary>
    internal class LockKeysResponse
    {
        /// <summary>
        /// Both methods return this empty list when the status is rejected, so a failed call looks
        /// the same as having no keys.
        /// </summary>
        [JsonProperty("LockKeys")]
        public List<JSONLockKey> LockKeys { get; set; } = new List<JSONLockKey>();
    }
}
