using System.Threading.Tasks;
using SharedCore.Authorization;

namespace DalviDex.AssistedLiving.Authorization
{
    /// <summary>
    /// These are the members shared by the authorization and the API layer, namely identity and
    /// session data.
    /// </summary>
    public interface ICommonAssistedLivingAuthorization : IAbstractAuthorization
    {
        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <value>The device identifier.</value>
        string DeviceId { get; }

        /// <summary>
        /// Gets the session token for all backend requests.
        /// </summary>
        /// <value>The session token.</value>
        string SessionToken { get; }

        /// <summary>
        /// Returns the Current Logged in Resource ID
        /// </summary>
        string CurrentUserId { get; }

        /// <summary>
        /// Permissions are re-read for the current user and organization.
        /// </summary>
        Task RefreshPremissions();
    }
}
