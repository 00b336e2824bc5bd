/*
 * Keeps the signed-in resource, its organization, the device id, the session and two factor tokens
 * and the permission flags for the assisted living app. The read-only values fall back to empty
 * strings or Unkown unless the base authorization reports IsAuthorized and the matching field is
 * set. AuthorizeAssistedLivingResource fills the state, loads permissions through the
 * IPermissionManager and then calls the base Authorize. UnauthorizeResource clears everything
 * before calling the base Unauthorize. A PermissionsChanged event from the manager queries the
 * flags again for the current user and organization.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Authorization;
using DalviDex.AssistedLiving.Model;
using SharedCore.ResourcePermissions;
using DalviDex.AssistedLiving.ResourcePermissions;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.Authorization
{
    /// <summary>
    /// Holds information about the current organization, phone, resource state.
    /// </summary>
    public class AssistedLivingAuthorization : AbstractAuthorization, IAssistedLivingAuthorization
    {
        #region Debug info 

        /// <summary>
        /// Used internally for debug logging. Displays the name of the current class.
        /// </summary>
        private const string DEBUG_TAG = "AssistedLivingAuthorization";

        #endregion
        #region Public members

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <value>The device identifier.</value>
        public string DeviceId { get; private set; } = string.Empty;

		/// <summary>
		/// Gets or sets the session token for all backend requests.
		/// </summary>
		/// <value>The session token.</value>
		public string SessionToken { get; set; } = string.Empty;

        /// <summary>
        /// On unauthorize this is replaced by a new, uninitialized instance. A refresh writes into
        /// whichever instance is current, so callers holding it see the new flags.
        /// </summary>
        public GrantedAssistedLivingPermission Permissions { get; private set; } = new GrantedAssistedLivingPermission();
        #endregion

        /// <summary>
        /// Gets or sets the token received when login occoured used for two factor authentication. 
        /// </summary>
        /// <value>The token needed for two factor authentication.</value>
        public string TwoFactorAuthenticationToken { get; set; } = string.Empty;

        #region Data members
        protected readonly IPermissionManager permissionManager;
        #endregion

        public AssistedLivingAuthorization(IPermissionManager permissionManager)
        {
            this.permissionManager = permissionManager;
            // The subscription lasts for the object's lifetime, so every permission change
            // reported by the manager leads to RefreshPremissions.
            this.permissionManager.PermissionsChanged += PermissionManager_PermissionsChanged;
        }
        #region Properties
        public string CurrentUserId
        {
            get
            {
                // Both checks are needed because IsAuthorized comes from the base class and can
                // differ from the field. For example, AuthorizeAssistedLivingResource sets the
                // field before it calls base Authorize.
                return (IsAuthorized && loggedInResource != null) ? loggedInResource.ObjectId : string.Empty;
            }
        }

        public string CurrentLoggedInResourceName
        {
            get
            {
                return (IsAuthorized && loggedInResource != null) ? loggedInResource.Fullname : string.Empty;
            }
        }
        public string ActiveOrganizationName
        {
            get
            {
                return (IsAuthorized && activeOrganization != null) ? activeOrganization.Name : string.Empty;
            }
        }

        /// <summary>
        /// Returns the Current Logged in Organization ID 
        /// </summary>
        public string CurrentOrganizationId
        {
            get
            {
                return (IsAuthorized && activeOrganization != null) ? activeOrganization.ObjectId : string.Empty;
            }
        }
        public Task RefreshPremissions()
        {
            // This uses the guarded ids, so when not authorized the manager is asked with two
            // empty strings.
            return Permissions.Initialize(permissionManager, CurrentUserId, CurrentOrganizationId);
        }

        public bool MustChangePassword { get; set; }

        public SigningMethod SigningMethod
        {
            get
            {
                // The fallback is Unkown (255) rather than BankId (0), so an unauthorized state is
                // not read as a real signing method.
                return (IsAuthorized && loggedInResource != null) ? loggedInResource.AssistanceSigningMethod : SigningMethod.Unkown;
            }
        }
        #endregion

        #region Members
        private Resource loggedInResource;
		private Organization activeOrganization;

        public virtual async Task AuthorizeAssistedLivingResource(Resource resource, Organization organization, string deviceId, string appVersion, string loginSessionToken, string twoFactorAuthenticationToken)
        {
            // Both arguments are checked before any state is touched, so a rejected call leaves
            // the previous login unchanged.
            if (resource == null)
            {
                throw new ArgumentNullException(string.Format("{0} cannot be null.", nameof(Resource)));
            }

            if (organization == null)
            {
                throw new ArgumentNullException(string.Format("{0} cannot be null.", nameof(Organization)));
            }

            Logger.Info(DEBUG_TAG, $"Authorizing resource {resource.ObjectId}");

            // A null or blank token keeps whatever SessionToken already holds. IsNullOrWhiteSpace
            // alone already covers null.
            if (loginSessionToken != null && !string.IsNullOrWhiteSpace(loginSessionToken))
            {
                SessionToken = loginSessionToken;
            }

            loggedInResource = resource;
            activeOrganization = organization;
            DeviceId = deviceId;
            TwoFactorAuthenticationToken = twoFactorAuthenticationToken;
            MustChangePassword = resource.MustChangePassword;

            // The ids are passed directly because IsAuthorized may not yet be true here, and
            // CurrentUserId and CurrentOrganizationId would then return empty strings. If this
            // throws, the fields above stay set but base Authorize is not reached.
            await Permissions.Initialize(permissionManager, resource.ObjectId, organization.ObjectId);

            // This comes last so the permissions are loaded before the base authorization is
            // entered. Once the base reports IsAuthorized, the guarded properties expose the
            // stored values.
            await base.Authorize(DateTime.MaxValue);
        }

		public async Task UnauthorizeResource()
        {
            Logger.Info(DEBUG_TAG, $"Unauthorizing resource {loggedInResource?.ObjectId}");

            loggedInResource = null;
			activeOrganization = null;
            DeviceId = string.Empty;
			SessionToken = string.Empty;
			TwoFactorAuthenticationToken = string.Empty;
            MustChangePassword = false;
            // A fresh instance resets IsInitialized and both flags to false.
            Permissions = new GrantedAssistedLivingPermission();

            // The base Unauthorize runs only after all local state has been cleared.
            await base.Unauthorize();
		}

        void PermissionManager_PermissionsChanged(object sender, EventArgs e)
        {
            RefreshPremissions();
        }
        #endregion

    }
    public class GrantedAssistedLivingPermission
    {
        /// <summary>
        /// The two permissions are queried one after the other. IsInitialized is set only once both
        /// answers have arrived, so a failing query leaves it unchanged.
        /// </summary>
        internal async Task Initialize(IPermissionManager permissionManager, string resourceId, string organisationId)
        {
            EnablePulsenDocumentation = await permissionManager.HasPermission(AssistedLivingPermissionType.EnablePulsenDocumentaionAppLink, resourceId, organisationId);
            EnableClientMessages = await permissionManager.HasPermission(AssistedLivingPermissionType.EnableClientMessages, resourceId, organisationId);
            IsInitialized = true;
        }
        #region Public members
        public bool IsInitialized { get; private set; }
        public bool EnablePulsenDocumentation { get; private set; }

        public bool EnableClientMessages { get; private set; }

        public bool EnablePushNotifications
        {
            get
            {
                // Push notifications have no permission of their own and follow the client
                // messages flag.
                return EnableClientMessages;
            }
        }
        #endregion
    }
}
