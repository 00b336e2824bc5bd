/*
 * Holds a device id, an app token and an HMAC256 flag as settable properties; both strings start
 * empty.
 */
using SharedCore.Device;
using SharedCore.Logging;
using SharedResources;
using Polly;
using Polly.Timeout;
using System.Net.Http;

namespace SharedCore.Model
{
    public class DeviceRegistration : BaseObject
    {
        public bool EnableHMAC256 { get; set; }
        public string DeviceId { get; set; } = string.Empty;
        public string AppToken { get; set; } = string.Empty;
    }
}
