/*
 * JSON payload of a battery status change message, carrying only the lock id.
 */
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.DigitalKey.Notifications.MessageContent
{
    internal class JsonLockBatteryStatusChanged
    {
        [JsonProperty("LockId")]
        public string LockId { get; set; } = string.Empty;
    }
}
