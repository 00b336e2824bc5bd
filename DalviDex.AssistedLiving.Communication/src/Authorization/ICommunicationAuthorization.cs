#region ---------- Using Directives ----------------------------------------------------------- //
using SharedCore.Authorization;

using DalviDex.AssistedLiving.Authorization;
#endregion

namespace DalviDex.AssistedLiving.Communication.Authorization
{
    /// <summary>
    /// This interface will be used to hold all access related and feature flag 
    /// information required within the communication module.
    /// </summary>
    public interface ICommunicationAuthorization : ICommonAssistedLivingAuthorization, IAbstractAuthorization
    {
        /// <summary>
        /// Feature permissions loaded for the logged-in user. It is replaced with an empty set on
        /// logout.
        /// </summary>
        GrantedCommunicationPermissions Permissions { get; }
    }
}
