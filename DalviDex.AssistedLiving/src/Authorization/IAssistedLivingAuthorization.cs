using SharedCore.Authorization;
using DalviDex.AssistedLiving.Model;
using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.Authorization
{
    /// <summary>
    /// Holds information about the current organization, phone, resource state.
    /// </summary>
    public interface IAssistedLivingAuthorization : ICommonAssistedLivingAuthorization
    {

        /// <summary>
        /// Gets the active organization.
        /// </summary>
        /// <value>The active organization.</value>
        string ActiveOrganizationName { get; }

        /// <summary>
        /// This is empty when no one is logged in.
        /// </summary>
        string CurrentLoggedInResourceName { get; }

        /// <summary>
        /// Gets the current organization identifier.
        /// </summary>
        /// <value>The organization id the app is currently desynched to</value>
        string CurrentOrganizationId { get; }

        /// <summary>
        /// This is set from the resource at login and reset to false at logout.
        /// </summary>
        bool MustChangePassword { get; set; }

        /// <summary>
        /// This returns Unkown when no resource is authorized.
        /// </summary>
        SigningMethod SigningMethod { get; }

        /// <summary>
        /// This is cleared to empty on logout.
        /// </summary>
        string TwoFactorAuthenticationToken { get; set; }

        /// <summary>
        /// Indicates if the logged in user or organizaion has permission to do specific functionality
        /// </summary>
        /// <value>available premissions</value>
        GrantedAssistedLivingPermission Permissions { get; }

        /// <summary>
        /// Authorizes the provided resource and organization for use within the application.
        /// </summary>
        /// <param name="resource">Resource.</param>
        /// <param name="organization">Organization.</param>
        /// <param name="deviceId">Authenticating device identifier.</param>
        /// <param name="appVersion">Authenticating app version.</param>
        /// <param name="loginSessionToken">Token provided by the backend when a login is succesfull</param>
        /// <param name="twoFactorAuthenticationToken">Token provided by the backend. Used for two factor authentication</param>
        /// <exception cref="ArgumentNullException">Thrown if the specified resource or organization is null</exception>
        Task AuthorizeAssistedLivingResource(Resource resource, Organization organization, string deviceId, string appVersion, string loginSessionToken, string twoFactorAuthenticationToken);

        /// <summary>
        /// Unauthorizes a resource. In practise the resource that is logged out during a session.
        /// </summary>
        Task UnauthorizeResource();
    }
}
