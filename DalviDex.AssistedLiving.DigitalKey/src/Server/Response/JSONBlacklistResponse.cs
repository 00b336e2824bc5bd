/*
 * Body parsed by GetBlacklists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Blacklists to install in the locks.
    /// </summary>
    internal class JSONBlacklistResponse
    {
        /// <summary>
        /// GetBlacklists returns this empty list when the status is rejected, so an empty list can
        /// also mean a failed call.
        /// </summary>
        [JsonProperty("Blacklists")]
        public List<JSONBlacklistItem> Blacklists { get; set; } = new List<JSONBlacklistItem>();
    }
}
