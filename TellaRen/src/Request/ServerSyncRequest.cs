/*
 * Logged-in request that brings local data in line with the server in a fixed order. The order is
 * general cache, planned work shifts, online texts, administration messages, firmware downloads,
 * then a check that the signed-in resource is still valid. Each optional step runs only when its
 * permission or setting is on, and each sub-request is given this core through SetExecutingCore
 * before Process. VerifyPreconditions refuses to start unless the assisted-living server
 * connection reports Connected. The final check can log the resource out, and it runs after all
 * downloads.
 */
using System;

using System.Threading.Tasks;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Communication.Request;
using SharedCore.Server;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedResources.Resources;

namespace TellaRen.Request
{
    public class ServerSyncRequest: AbstractLoggedInRequest<ServerSyncResponse, IModuleSupportedCore>
    {

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // Whatever the true argument asks of the status query, any state other than Connected
            // throws ServerConnectionFailed before any sync step runs.
            var connectionState = await Core.ConnectionStatus.GetConnectionStatus<DalviDex.AssistedLiving.Server.ServerConnection>(true);

            if (connectionState != ServerConnectionState.Connected)
            {
                throw new SharedCoreException(SharedCoreErrorCode.ServerConnectionFailed);
            }
        }

        #region implemented abstract members of AbstractRequest

        protected override async Task<ServerSyncResponse> ProcessRequest()
        {
            Logger.Debug("SyncWithServer", "SyncWithServer started");

            // Runs first and unconditionally, ahead of every permission-gated step and the later
            // model lookups.
            await Core.AssistedLivingManager.Cache.SynchronizeCache();

            if (Core.TimeAndAttendance.Authorization.Permissions.IsTimeAndAttendanceEnabled ||
                Core.TimeAndAttendance.Authorization.Permissions.IsPlannedTimeAndAttendanceEnabled)
            {
                await Core.TimeAndAttendance.Cache.SyncPlannedWorkshifts();
            }

            // Only refresh text when the communication module is activated.
            if (Core.CommunicationManager?.Authorization.Permissions.EnableConversations ?? false)
            {
                // A minimum interval of zero means no time since a previous refresh is required;
                // the sub-request also receives this request's Token.
                RefreshOnlineResourcesRequest refreshOnlineResources = new RefreshOnlineResourcesRequest
                {
                    MinTimeSinceLastRefreshRequest = TimeSpan.FromMinutes(0),
                    Token = Token
                };

                refreshOnlineResources.SetExecutingCore(Core);
                await refreshOnlineResources.Process();
            }

            // Only when enabled in the server
            if (Core.CommunicationManager?.Authorization.Permissions.EnableAdministrationMessages ?? false)
            {
                // Same zero interval and shared Token as the texts refresh, with RefreshAll set.
                var refreshAdministrationMessagesRequest = new RefreshAdministrationMessagesRequest()
                {
                    RefreshAll = true,
                    MinTimeSinceLastRefreshRequest = TimeSpan.FromMinutes(0),
                    Token = Token,

                };

                refreshAdministrationMessagesRequest.SetExecutingCore(Core);
                await refreshAdministrationMessagesRequest.Process();
            }

            // check for new Firmwares only when at least one protocol is supported by license
            if (Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeHarald ||
                Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeTyra)
            {
                // Either firmware license flag alone is enough to trigger this download.
                var criticalFirmwareRequest = new DalviDex.AssistedLiving.DigitalKey.Request.DownloadCriticalFirmwaresRequest();
                criticalFirmwareRequest.SetExecutingCore(Core);
                await criticalFirmwareRequest.Process();
            }

            // check for new B3FOTA Firmwares: downloads and saved to FileSystem on LockActivity after connecting to a B3FOTA Lock
            // -> if not saved they are beeing downloaded again
            if (Core.Settings.GetCoreSetting<bool>(DalviDex.AssistedLiving.DigitalKey.Settings.DigitalKeySettingTypes.B3fotaEnabled))
            {
                // Gated by a core setting rather than a license permission, unlike the other
                // firmware steps.
                var b3fotaRequest = new DalviDex.AssistedLiving.DigitalKey.Request.DownloadB3FotaFirmwaresRequest();
                b3fotaRequest.SetExecutingCore(Core);
                await b3fotaRequest.Process();
            }

            // check for new firmware metadata only when locksmith is enabled
            if (Core.DigitalKeyManager.Authorization.Permissions.IsLocksmithEnabled)
            {
                // Only this step reports a status text, so the earlier steps run without a status
                // update.
                UpdateStatus(SharedResource.TextDownloadingLockUpgrades);
                var upgradeLocksRequest = new DalviDex.AssistedLiving.DigitalKey.Request.DownloadFirmwaresMetaDataRequest();
                upgradeLocksRequest.SetExecutingCore(Core);
                await upgradeLocksRequest.Process();
            }

            // Check if the current resource still exists and is also part of current location,
            // otherwise a logout is required.
            var resource = await Core.AssistedLivingManager.Model.GetResourceByObjectId(Core.AssistedLivingManager.Authorization.CurrentUserId);
            // Example: the resource belongs to organizations A and B but the current organization
            // is C. Exists finds no match, so the resource is logged out even though it still
            // exists.
            var orgsForCurrentResource = await Core.AssistedLivingManager.Model.GetOrganizationsForResource(Core.AssistedLivingManager.Authorization.CurrentUserId);
            bool isOrganisationStillPartOfUser = orgsForCurrentResource.Exists(org => org.ObjectId == Core.AssistedLivingManager.Authorization.CurrentOrganizationId);
            if (resource == null || !isOrganisationStillPartOfUser)
            {
                // The reason is set before the logout call. The sync still returns a normal
                // response afterwards instead of throwing.
                Core.ForceResourceLogoutReson = SharedResource.UsernameOrPasswordNoLongerValid;
                await Core.LogoutResource();
            }

            return new ServerSyncResponse();
        }

        #endregion implemented abstract members of AbstractRequest		
    }
}
