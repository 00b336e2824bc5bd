/*
 * Carries the JSON body of a workshift signing: who signed, by id, and when, as text.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server.Request
{
    /// <summary>
    /// Body of a workshift signing.
    /// </summary>
    internal class JSONSignWorkshiftRequest
    {
        [JsonProperty("SignedById")]
        public string SignedById { get; set; } = string.Empty;
        [JsonProperty("SignedAt")]
        public string SignedAt { get; set; } = string.Empty;
    }
}
