/*
 * Reads one resource, device and app entry of the online resources answer and copies it into a
 * ResourceOnlineStatusMappings, storing DeviceId as OnlineDeviceId. MapToModel returns false when
 * the base mapping fails or the target is another type.
 */
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Communication.Model;
using SharedCore.Server.Json.Objects;

namespace DalviDex.AssistedLiving.Communication.Server.Objects
{
    /// <summary>
    /// One app a resource is online with on one device, from GET Resources/Online:
    /// {"ResourceId", "DeviceId", "AppType"} (AppType as its number).
    /// </summary>
    internal class JsonResourceOnlineStatus : JsonBaseObject
    {
        [JsonProperty(PropertyName = "ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "DeviceId")]
        public string DeviceId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "AppType")]
        public AppType AppType { get; set; }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is ResourceOnlineStatusMappings mapping)
            {
                // Unlike the message and device objects, the ids are copied as they are, so a JSON
                // null stays null here.
                mapping.ResourceId = ResourceId;
                mapping.OnlineDeviceId = DeviceId;
                mapping.AppType = AppType;
                return true;
            }
            return false;
        }
    }
}
