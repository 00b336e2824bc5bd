using SharedCore.Model;

using DalviDex.AssistedLiving.Model;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DalviDex.AssistedLiving.Communication.Model
{
    /// <summary>
    /// Describes a resource and if it is online or not. 
    /// </summary>
    public class ResourceOnlineStatus : BaseObject
    {
        /// <summary>
        /// Define if resource is online or offline (that is any app 
        /// running on the resources device)
        /// </summary>
        public bool IsOnline { get; internal set; }

        /// <summary>
        /// The device that a resource is logged in on.
        /// </summary>
        public OnlineDeviceCollection OnlineDevice{ get; internal set; } = new OnlineDeviceCollection();

        /// <summary>
        /// The resource that the online status is provided for.
        /// </summary>
        public Resource Resource { get; internal set; }
    }

    /// <summary>
    /// <see cref="ConcurrentObservableList{T}"/> of <see cref="ResourceOnlineStatus"/>
    /// </summary>
    public class ResourceOnlineStatusCollection : ConcurrentObservableList<ResourceOnlineStatus> { }
}
