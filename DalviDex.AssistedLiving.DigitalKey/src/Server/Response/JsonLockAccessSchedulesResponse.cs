using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Lock access schedules of the organizations asked for.
    /// </summary>
    internal class JsonLockAccessSchedulesResponse
    {
        [JsonProperty("Schedules")]
        public List<JsonLockAccessSchedule> Schedules { get; set; } = new List<JsonLockAccessSchedule>();
    }
}
