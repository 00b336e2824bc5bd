#region Using Directives


using SharedCore.Model;

#endregion

namespace DalviDex.AssistedLiving.Communication.Model
{
    /// <summary>
    /// <see cref="ConcurrentObservableList{T}"/> of <see cref="ResourceOnlineStatus"/> where <see cref="Name"/> of target group can be set. 
    /// </summary>
    public class GroupedResourceOnlineStatus : ConcurrentObservableList<ResourceOnlineStatus>
    {
        /// <summary>
        /// Name attribute to be set to provide group names
        /// </summary>
        public string Name { get; set; } = string.Empty;
    }
}
