/*
 * Wraps a location list for Newtonsoft.Json, serialized under the key "Locations".
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    public class LocationsResponse
    {
        /// <summary>
        /// Starts as an empty list, so JSON without the "Locations" key leaves it empty rather than
        /// null.
        /// </summary>
        [JsonProperty("Locations")]
        public List<JSONLocation> Locations { get; set; } = new List<JSONLocation>();
    }
}
