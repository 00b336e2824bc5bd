/*
 * Refreshes the online and offline colleague lists held by CommunicationManager. When the gate
 * allows it, it fetches devices and status mappings from the backend and stores both, then stamps
 * the refresh time. It then rebuilds both lists in place from the stored data and the
 * assisted-living resources. Finally it raises the manager's status event. It fails with
 * COMPONENT_NOT_READY when the core has no communication manager.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Communication.Response;
using DalviDex.AssistedLiving.Communication.Settings;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Request;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.Communication.Request
{
    /// <summary>
    /// Rebuilds CommunicationManager.OnlineResources and OfflineResources from the stored online
    /// devices and statuses, after fetching them from the backend when RefreshFromBackend is set
    /// and the last fetch is at least MinTimeSinceLastRefreshRequest old. Every known resource
    /// without an online status is offline.
    /// </summary>
    public class RefreshOnlineResourcesRequest : AbstractLoggedInRequest<RefreshOnlineResourcesResponse, IAssistedLivingCommunicationSupportedCore>
    {
        private const string DEBUG_TAG = "RefreshOnlineResourcesRequest";

        public TimeSpan MinTimeSinceLastRefreshRequest { get; set; } = TimeSpan.Zero;

        public bool RefreshFromBackend { get; set; } = true;

        protected override async Task<RefreshOnlineResourcesResponse> ProcessRequest()
        {
            CommunicationManager manager = Core.CommunicationManager;
            if (manager == null)
            {
                throw new SharedCoreException(SharedCoreErrorCode.COMPONENT_NOT_READY);
            }

            DateTime now = TimeManager.GetTimeUTC();
            // The gate reads the same setting that is written below, so a failed fetch leaves it
            // unchanged and the next request may try again.
            if (RefreshFromBackend && now - manager.OnlineResourcesLastRefresh >= MinTimeSinceLastRefreshRequest)
            {
                var organizationIds = (await Core.AssistedLivingManager.Model.GetAllOrganizations()).Select(o => o.ObjectId).ToList();
                var onlineDevices = await manager.CommunicationServerConnector.GetOnlineDevices(organizationIds);
                var onlineStatusMappings = await manager.CommunicationServerConnector.GetOnlineResources(organizationIds);

                // Both answers must succeed. If either is null, nothing is stored and the
                // timestamp stays, so the stored devices and mappings never come from different
                // fetches.
                if (onlineDevices != null && onlineStatusMappings != null)
                {
                    await manager.CommunicationModelManager.StoreOnlineDevices(onlineDevices);
                    await manager.CommunicationModelManager.StoreOnlineResourceMappings(onlineStatusMappings);
                    await Core.Settings.UpdateCoreSetting(CommunicationSettingTypes.LastOnlineResourcesRefresh, now);
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, "Online resources not returned by the server; the stored ones are shown");
                }
            }

            ResourceCollection availableResources = await Core.AssistedLivingManager.Model.GetAllResources();
            // The statuses are built from the stored data for the known resources, whether or not
            // the fetch above ran.
            ResourceOnlineStatusCollection onlineResources = await manager.CommunicationModelManager.GetAllOnlineResources(availableResources);

            // The collections are cleared and refilled in place, so anyone holding the manager's
            // collection references sees the new contents.
            manager.OnlineResources.Clear();
            manager.OnlineResources.AddRange(onlineResources);

            manager.OfflineResources.Clear();
            // Example: with resources A, B and C known and a status only for B, the offline list
            // gets A and C, each with IsOnline false. A status whose Resource is null matches no
            // resource.
            manager.OfflineResources.AddRange(availableResources
                .Where(resource => !onlineResources.Any(status => status.Resource?.ObjectId == resource.ObjectId))
                .Select(resource => new ResourceOnlineStatus { IsOnline = false, Resource = resource }));

            Logger.Debug(DEBUG_TAG, $"{manager.OnlineResources.Count} resources online, {manager.OfflineResources.Count} offline");
            // The event is raised only after both lists are complete.
            manager.OnResourceOnlineStatusRefreshed();

            return new RefreshOnlineResourcesResponse();
        }
    }
}
