/*
 * Turns the assisted-living login state into Digital Key permission flags. On login,
 * DigitalKeyAuthorization checks that the user is authorized, loads a GrantedDigitalKeyPermission
 * through the permission manager, and then calls the base Authorize. On logout it swaps in an
 * empty permission set and calls the base Unauthorize. A PermissionsChanged event from the
 * permission manager reloads the flags into the current instance, and the identity values are read
 * through from the assisted-living authorization.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.ResourcePermissions;
using SharedCore.Authorization;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.ResourcePermissions;
using SharedCore.ResourcePermissions.Model;
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Authorization
{

    /// <summary>
    /// Holds one user's Digital Key permission flags, and every flag stays false until Initialize
    /// fills it.
    /// </summary>
    public class GrantedDigitalKeyPermission
    {
        public bool IsInitialized { get; private set; }
        public bool IsDigitalKeyManagementEnabled { get; private set; }
        public bool IsLocksmithEnabled { get; private set; }
        public bool IsLocksmithReverseBeforeLockingEnabled { get; private set; }

        public bool EnableApplyB3FotaFirmware { get; private set; }

        public bool EnableCriticalFirmwareUpgradeHarald { get; private set; }

        public bool EnableCriticalFirmwareUpgradeTyra { get; private set; }

        public bool EnablePushNotifications => IsDigitalKeyManagementEnabled;

        /// <summary>
        /// Queries each permission for the given resource and organisation in turn. A granted
        /// Locksmith permission sets management and all three firmware flags without querying them,
        /// so a locksmith costs two queries instead of six. The flags change one at a time on this
        /// same instance, and IsInitialized is set only after every query has returned.
        /// </summary>
        internal async Task Initialize(IPermissionManager permissionManager, string resourceId, string organisationId)
        {
            IsLocksmithEnabled = await permissionManager.HasPermission(DigitalKeyPermissionType.Locksmith, resourceId, organisationId).ConfigureAwait(false);
            IsDigitalKeyManagementEnabled = IsLocksmithEnabled ? true : await permissionManager.HasPermission(DigitalKeyPermissionType.DigitalKeyManagement, resourceId, organisationId).ConfigureAwait(false);
            // Reverse-before-locking is not implied by Locksmith and is always queried.
            IsLocksmithReverseBeforeLockingEnabled = await permissionManager.HasPermission(DigitalKeyPermissionType.LocksmithReverseBeforeLocking, resourceId, organisationId).ConfigureAwait(false);

            EnableApplyB3FotaFirmware = IsLocksmithEnabled ? true : await permissionManager.HasPermission(DigitalKeyPermissionType.EnableApplyB3FotaFirmware, resourceId, organisationId).ConfigureAwait(false);

            EnableCriticalFirmwareUpgradeHarald = IsLocksmithEnabled ? true : await permissionManager.HasPermission(DigitalKeyPermissionType.EnableCriticalFirmwareUpgradeForHarald, resourceId, organisationId).ConfigureAwait(false);

            EnableCriticalFirmwareUpgradeTyra = IsLocksmithEnabled ? true : await permissionManager.HasPermission(DigitalKeyPermissionType.EnableCriticalFirmwareUpgradeForTyra, resourceId, organisationId).ConfigureAwait(false);


            IsInitialized = true;
        }
    }


    public class DigitalKeyAuthorization : AbstractAuthorization, IDigitalKeyAuthorization
    {
        const string DEBUG_TAG = "DigitalKeyAuthorization";

        private readonly IAssistedLivingAuthorization assistedLivingAuthorization;
        private readonly IPermissionManager permissionManager;

        /// <summary>
        /// This is replaced by a new instance on logout, so a reference a caller already holds
        /// keeps the old flags.
        /// </summary>
        public GrantedDigitalKeyPermission Permissions { get; private set; } = new GrantedDigitalKeyPermission();

        public DigitalKeyAuthorization(IAssistedLivingAuthorization assistedLivingAuthorization, IPermissionManager permissionManager)
        {
            this.assistedLivingAuthorization = assistedLivingAuthorization;
            this.assistedLivingAuthorization.AuthorizationChanged += AssistedLivingAuthorization_AuthorizationChanged;
            this.permissionManager = permissionManager;
            this.permissionManager.PermissionsChanged += this.PermissionManager_PermissionsChanged;
        }

        public string DeviceId => assistedLivingAuthorization.DeviceId;
        public string CurrentUserId => assistedLivingAuthorization.CurrentUserId;
        public string SessionToken => assistedLivingAuthorization.SessionToken;
        public string CurrentOrganizationId => assistedLivingAuthorization.CurrentOrganizationId;

        public Task RefreshPremissions()
        {
            // The current user id is passed as the resource id for every permission query.
            return Permissions.Initialize(permissionManager, assistedLivingAuthorization.CurrentUserId, assistedLivingAuthorization.CurrentOrganizationId);
        }
        void PermissionManager_PermissionsChanged(object? sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the flags are
            // reloaded.
            RefreshPremissions();
        }

        async Task AuthorizeResource()
        {

            if (!assistedLivingAuthorization.IsAuthorized)
            {
                // Stops before any permission query when the assisted-living side reports no
                // authorized user.
                throw new SharedCoreException(SharedCoreErrorCode.NotLoggedInInSharedCore);
            }

            Logger.Info(DEBUG_TAG, $"Authorizing resource {CurrentUserId}");

            // Permissions are loaded before base.Authorize is called, so a failing permission
            // query leaves the base authorization untouched.
            await Permissions.Initialize(permissionManager, assistedLivingAuthorization.CurrentUserId, assistedLivingAuthorization.CurrentOrganizationId).ConfigureAwait(false);

            // DateTime.MaxValue is passed, which is the latest value the type can hold.
            await base.Authorize(DateTime.MaxValue).ConfigureAwait(false);
        }

        Task UnauthorizeResource()
        {
            Logger.Info(DEBUG_TAG, $"Unauthorizing resource {CurrentUserId}");

            // A fresh instance has every flag false and IsInitialized false.
            Permissions = new GrantedDigitalKeyPermission();

            return base.Unauthorize();
        }

        #region EventHandlers

        /// <summary>
        /// Picks authorize or unauthorize from the new state carried in the event arguments.
        /// </summary>
        private async Task AssistedLivingAuthorization_AuthorizationChanged(AuthorizationChangedEventArgs e)
        {
            Logger.Info(DEBUG_TAG, $"Authorizing changing to: {e.IsAuthorized}");

            if (e.IsAuthorized)
            {
                await AuthorizeResource().ConfigureAwait(false);
            }
            else
            {
                await UnauthorizeResource().ConfigureAwait(false);
            }
        }
        #endregion

    }
}
