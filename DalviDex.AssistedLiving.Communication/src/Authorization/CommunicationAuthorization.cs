/*
 * Keeps communication-module permissions in step with the shared assisted-living authorization.
 * The constructor subscribes to two events. An authorization change either loads the permissions
 * and then runs the base authorization, or drops them on sign-out. A permission change reloads
 * them for the current user and organization. Device, user and session values are read through
 * from the shared authorization on each access and are not cached here.
 */
#region ---------- Using Directives ----------------------------------------------------------- //
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Xamarin.Forms;

using SharedCore.Authorization;
using SharedCore.Exceptions;
using DalviDex.AssistedLiving.Authorization;
using SharedCore.Logging;
using SharedCore.Model;


using DalviDex.AssistedLiving.Communication.ResourcePermissons;
using SharedCore.ResourcePermissions;
#endregion

namespace DalviDex.AssistedLiving.Communication.Authorization
{
    public class CommunicationAuthorization : AbstractAuthorization, ICommunicationAuthorization
    {
        #region ---------- Instance varaibles --------------------------------------------------- //
        private readonly IAssistedLivingAuthorization assistedLivingAuthorization;
        private readonly IPermissionManager permissionManager;
        #endregion

        #region ---------- Property implementations  -------------------------------------------- // 
        /// <summary>
        /// Starts with all flags false and IsInitialized false. RefreshPremissions updates this
        /// instance in place, while UnauthorizeResource swaps in a new one, so a reference a caller
        /// kept can go stale after sign-out.
        /// </summary>
        public GrantedCommunicationPermissions Permissions { get; private set; } = new GrantedCommunicationPermissions();

        #endregion

        #region ---------- Constructors --------------------------------------------------------- //
        public CommunicationAuthorization(IAssistedLivingAuthorization assistedLivingAuthorization, IPermissionManager permissionManager)
        {
            //+ Save for later use
            this.assistedLivingAuthorization = assistedLivingAuthorization;
            this.assistedLivingAuthorization.AuthorizationChanged += AssistedLivingAuthorization_AuthorizationChanged;
            this.permissionManager = permissionManager;
            this.permissionManager.PermissionsChanged += PermissionManager_PermissionsChanged;
        }

        #endregion

        #region ---------- Methods -------------------------------------------------------------- //

        public string DeviceId => this.assistedLivingAuthorization.DeviceId;
        public string CurrentUserId => this.assistedLivingAuthorization.CurrentUserId;
        public string SessionToken => this.assistedLivingAuthorization.SessionToken;

        public Task RefreshPremissions()
        {
            // The current user id is passed as the resource id for every permission lookup.
            return Permissions.Initialize(this.permissionManager, this.assistedLivingAuthorization.CurrentUserId, this.assistedLivingAuthorization.CurrentOrganizationId);
        }

        private void PermissionManager_PermissionsChanged(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns while the lookups are still
            // running.
            RefreshPremissions();
        }

        private async Task AuthorizeResource()
        {
            // Throws before any permission lookup is made when the shared authorization reports
            // that it is not authorized.
            if (!this.assistedLivingAuthorization.IsAuthorized)
            {
                throw new SharedCoreException(SharedCoreErrorCode.AuthorizationFailed);
            }

            await Permissions.Initialize(this.permissionManager, this.assistedLivingAuthorization.CurrentUserId, this.assistedLivingAuthorization.CurrentOrganizationId);            

            // Runs only after all three permission flags are loaded, so Permissions is filled
            // before the base Authorize step runs.
            await Authorize(DateTime.MaxValue);
        }

        private Task UnauthorizeResource()
        {
            // Replacing the object resets every flag and IsInitialized to false before the base
            // Unauthorize runs.
            Permissions = new GrantedCommunicationPermissions();
            return Unauthorize();
        }
        #endregion

        #region ---------- IAuthorization methods ----------------------------------------------- //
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
        #endregion
    }
}
