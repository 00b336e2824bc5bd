using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Medicine cabinets of the organizations asked for.
    /// </summary>
    internal class JSONMedicineCabinetsResponse
    {
        [JsonProperty("MedicineCabinets")]
        public List<JSONMedicineCabinet> MedicineCabinets { get; set; } = new List<JSONMedicineCabinet>();
    }
}
