/*
 * Keeps a time and attendance authorization in step with the assisted-living login. When that
 * login becomes authorized, the two permission flags in GrantedTimeAndAttendancePermission are
 * fetched for the current user and organisation, and then the base is authorized. When the login
 * ends, the flags are replaced by a fresh all-false instance and the base is unauthorized. A
 * permission-change event re-reads the flags into the existing instance without touching the login
 * state. User, device, session and organisation ids are read through from the assisted-living
 * authorization.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.TimeAndAttendance.ResourcePermissions;
using SharedCore.Authorization;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.ResourcePermissions;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Authorization
{
    /// <summary>
    /// A snapshot of the time and attendance permissions held by one user in one organisation; a
    /// new instance starts with every flag false.
    /// </summary>
    public class GrantedTimeAndAttendancePermission
    {
        public bool IsTimeAndAttendanceEnabled { get; private set; }
        public bool IsPlannedTimeAndAttendanceEnabled { get; private set; }

        /// <summary>
        /// Planned workshift changes are pushed, so push is needed when planned time and attendance
        /// is granted.
        /// </summary>
        public bool EnablePushNotifications => IsPlannedTimeAndAttendanceEnabled;

        /// <summary>
        /// Queries the two permissions one after the other and overwrites both flags. If the second
        /// query throws, IsTimeAndAttendanceEnabled already holds the new value while
        /// IsPlannedTimeAndAttendanceEnabled keeps the old one.
        /// </summary>
        internal async Task Initialize(IPermissionManager permissionManager, string resourceId, string organisationId)
        {
            IsTimeAndAttendanceEnabled = await permissionManager.HasPermission(TimeAndAttendancePermissionType.TimeAndAttendance, resourceId, organisationId).ConfigureAwait(false);
            IsPlannedTimeAndAttendanceEnabled = await permissionManager.HasPermission(TimeAndAttendancePermissionType.PlannedTimeAndAttendance, resourceId, organisationId).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Mirrors the assisted-living login state: grants permissions on login and resets them on
    /// logout.
    /// </summary>
    public class TimeAndAttendanceAuthorization : AbstractAuthorization, ITimeAndAttendanceAuthorization
    {
        const string DEBUG_TAG = "TimeAndAttendanceAuthorization";

        private readonly IAssistedLivingAuthorization assistedLivingAuthorization;
        private readonly IPermissionManager permissionManager;

        /// <summary>
        /// Starts all false, so reads before login report nothing granted.
        /// </summary>
        public GrantedTimeAndAttendancePermission Permissions { get; private set; } = new GrantedTimeAndAttendancePermission();

        public TimeAndAttendanceAuthorization(IAssistedLivingAuthorization assistedLivingAuthorization, IPermissionManager permissionManager)
        {
            this.assistedLivingAuthorization = assistedLivingAuthorization;
            this.assistedLivingAuthorization.AuthorizationChanged += AssistedLivingAuthorization_AuthorizationChanged;
            this.permissionManager = permissionManager;
            this.permissionManager.PermissionsChanged += PermissionManager_PermissionsChanged;
        }

        /// <summary>
        /// These four members forward to the assisted-living authorization on every read, so they
        /// follow its current values.
        /// </summary>
        public string DeviceId => assistedLivingAuthorization.DeviceId;
        public string CurrentUserId => assistedLivingAuthorization.CurrentUserId;
        public string SessionToken => assistedLivingAuthorization.SessionToken;
        public string CurrentOrganizationId => assistedLivingAuthorization.CurrentOrganizationId;

        /// <summary>
        /// Re-initializes the current Permissions instance in place.
        /// </summary>
        public Task RefreshPremissions()
        {
            // Reads the user and organisation ids at call time and does not check IsAuthorized
            // first, unlike AuthorizeResource.
            return Permissions.Initialize(permissionManager, assistedLivingAuthorization.CurrentUserId, assistedLivingAuthorization.CurrentOrganizationId);
        }

        void PermissionManager_PermissionsChanged(object sender, EventArgs e)
        {
            // An event handler cannot await, so the refresh task is passed to ForgetOrThrow
            // instead.
            RefreshPremissions().ForgetOrThrow();
        }

        async Task AuthorizeResource()
        {
            // Permissions are fetched only for a logged-in assisted-living user; otherwise the
            // error is thrown before base.Authorize is reached.
            if (!assistedLivingAuthorization.IsAuthorized)
            {
                throw new SharedCoreException(SharedCoreErrorCode.NotLoggedInInSharedCore);
            }

            Logger.Info(DEBUG_TAG, $"Authorizing resource {CurrentUserId}");

            // Flags are loaded before base.Authorize, so they are set by the time it runs; if
            // loading throws, base.Authorize is never called.
            await Permissions.Initialize(permissionManager, assistedLivingAuthorization.CurrentUserId, assistedLivingAuthorization.CurrentOrganizationId).ConfigureAwait(false);

            await base.Authorize(DateTime.MaxValue).ConfigureAwait(false);
        }

        Task UnauthorizeResource()
        {
            Logger.Info(DEBUG_TAG, $"Unauthorizing resource {CurrentUserId}");

            // Both flags become false, and so does EnablePushNotifications. The instance is
            // replaced rather than reset, so a reference taken earlier keeps the old values and
            // stops following later refreshes.
            Permissions = new GrantedTimeAndAttendancePermission();

            return base.Unauthorize();
        }

        /// <summary>
        /// Awaiting either branch lets its exceptions, such as the not-logged-in error, surface
        /// through the returned task.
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
    }
}
