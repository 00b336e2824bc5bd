using System;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Response
{
    /// <summary>
    /// Battery status of a lock as the server knows it; the status is the int value of
    /// BatteryStatus, and the time is null unless the battery is critical or worse.
    /// </summary>
    public class JsonBatteryStatusResponse
    {
        [JsonProperty("BatteryStatus")]
        public int BatteryStatus { get; set; } = -1;

        [JsonProperty("BatteryCriticalSince")]
        public DateTime? BatteryCriticalSince { get; set; }
    }
}
