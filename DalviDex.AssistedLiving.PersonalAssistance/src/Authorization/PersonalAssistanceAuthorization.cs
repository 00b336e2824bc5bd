/*
 * Wraps the assisted-living authorization, passes its identity values through, and keeps a
 * GrantedPersonalAssistancePermissions object in step with it. The constructor subscribes to that
 * authorization's login changes and to the permission manager's change event. On login the flags
 * load first and this object is authorized after; on logout a fresh, all-false flag object is
 * swapped in before unauthorizing. A permission change reloads the flags in the background.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Authorization;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.ResourcePermissions;
using DalviDex.AssistedLiving.Authorization;

namespace DalviDex.AssistedLiving.PersonalAssistance.Authorization
{
    /// <summary>
    /// Mirrors the assisted-living login state: loads the Personal Assistance permissions on login
    /// and drops them on logout.
    /// </summary>
    public class PersonalAssistanceAuthorization : AbstractAuthorization, IPersonalAssistanceAuthorization
    {
        private const string DEBUG_TAG = "PersonalAssistanceAuthorization";

        private readonly IAssistedLivingAuthorization assistedLivingAuthorization;
        private readonly IPermissionManager permissionManager;

        /// <summary>
        /// Starts as an empty object, so every flag reads false before login. Logout replaces the
        /// instance rather than clearing it, so code still holding the old one keeps its values.
        /// </summary>
        public GrantedPersonalAssistancePermissions Permissions { get; private set; } = new GrantedPersonalAssistancePermissions();

        public PersonalAssistanceAuthorization(IAssistedLivingAuthorization assistedLivingAuthorization, IPermissionManager permissionManager)
        {
            this.assistedLivingAuthorization = assistedLivingAuthorization;
            this.assistedLivingAuthorization.AuthorizationChanged += AssistedLivingAuthorization_AuthorizationChanged;
            this.permissionManager = permissionManager;
            this.permissionManager.PermissionsChanged += PermissionManager_PermissionsChanged;
        }

        public string DeviceId => this.assistedLivingAuthorization.DeviceId;
        public string CurrentUserId => this.assistedLivingAuthorization.CurrentUserId;
        public string SessionToken => this.assistedLivingAuthorization.SessionToken;
        public string CurrentOrganizationId => this.assistedLivingAuthorization.CurrentOrganizationId;

        public Task RefreshPremissions()
        {
            // The current user id serves as the resource id for the permission lookup.
            return Permissions.Initialize(this.permissionManager, this.assistedLivingAuthorization.CurrentUserId, this.assistedLivingAuthorization.CurrentOrganizationId);
        }

        private void PermissionManager_PermissionsChanged(object sender, EventArgs e)
        {
            // The reload is not awaited, so this handler returns before the flags are updated.
            RefreshPremissions().ForgetOrThrow();
        }

        private async Task AuthorizeResource()
        {
            // A login event alone is not enough: the wrapped authorization must also report
            // IsAuthorized, or this throws AuthorizationFailed and no permissions load.
            if (!this.assistedLivingAuthorization.IsAuthorized)
            {
                throw new SharedCoreException(SharedCoreErrorCode.AuthorizationFailed);
            }

            Logger.Info(DEBUG_TAG, $"Authorizing resource {CurrentUserId}");

            await Permissions.Initialize(this.permissionManager, this.assistedLivingAuthorization.CurrentUserId, this.assistedLivingAuthorization.CurrentOrganizationId);

            // Reached only after the permission load succeeds, so a failed load skips authorizing.
            // DateTime.MaxValue is passed as the expiry.
            await Authorize(DateTime.MaxValue);
        }

        private Task UnauthorizeResource()
        {
            Logger.Info(DEBUG_TAG, $"Unauthorizing resource {CurrentUserId}");

            // Swapped before Unauthorize runs, so the flags are already false by the time it
            // completes.
            Permissions = new GrantedPersonalAssistancePermissions();
            return Unauthorize();
        }

        private async Task AssistedLivingAuthorization_AuthorizationChanged(AuthorizationChangedEventArgs e)
        {
            if (e.IsAuthorized)
            {
                await AuthorizeResource();
            }
            else
            {
                await UnauthorizeResource();
            }
        }
    }
}
