/*
 * An internal storage row linking one resource, one online device and one app type.
 * GetAllOnlineResources groups these rows by ResourceId and merges each device's app types.
 */
namespace DalviDex.AssistedLiving.Communication.Model
{
    using SharedCore.Model;

    using DalviDex.AssistedLiving.Model;

    using Newtonsoft.Json;

    internal class ResourceOnlineStatusMappings : MappingObject
    {
        internal AppType AppType { get; set; }
        internal string OnlineDeviceId { get; set; } = string.Empty;
        internal string ResourceId { get; set; } = string.Empty;
    }

    internal class ResourceOnlineStatusMappingsCollection : MappingObjectCollection<ResourceOnlineStatusMappings>
    {

    }
}
