/*
 * Serves the administration message list. It optionally fetches messages through the manager's
 * server connector and stores them through the model manager, then advances the backend timestamp
 * only on success. After that it lets listeners know through the manager and reads back the stored
 * messages for the current user. It fails with COMPONENT_NOT_READY when the core has no
 * communication manager.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Communication.Model.Comparers;
using DalviDex.AssistedLiving.Communication.Response;
using DalviDex.AssistedLiving.Communication.Settings;
using DalviDex.AssistedLiving.Request;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.Communication.Request
{
    /// <summary>
    /// Fetches the administration messages from the backend when RefreshFromBackend is set and
    /// the last fetch is at least MinTimeSinceLastRefreshRequest old: all of them with RefreshAll
    /// (they then replace the stored ones), else those changed since the last fetch. Answers with
    /// the stored messages of the logged-in resource.
    /// </summary>
    public class RefreshAdministrationMessagesRequest : AbstractLoggedInRequest<RefreshAdministrationMessagesResponse, IAssistedLivingCommunicationSupportedCore>
    {
        private const string DEBUG_TAG = "RefreshAdministrationMessagesRequest";

        /// <summary>
        /// With Zero, any elapsed time passes the gate, so by default every request with
        /// RefreshFromBackend set goes to the backend.
        /// </summary>
        public TimeSpan MinTimeSinceLastRefreshRequest { get; set; } = TimeSpan.Zero;

        public bool RefreshFromBackend { get; set; } = true;

        public bool RefreshAll { get; set; }

        protected override async Task<RefreshAdministrationMessagesResponse> ProcessRequest()
        {
            CommunicationManager manager = Core.CommunicationManager;
            if (manager == null)
            {
                throw new SharedCoreException(SharedCoreErrorCode.COMPONENT_NOT_READY);
            }

            DateTime now = TimeManager.GetTimeUTC();
            DateTime lastBackendRefresh = Core.Settings.GetCoreSetting<DateTime>(CommunicationSettingTypes.AdministrationMessagesLastBackendRefresh);
            // Example: with MinTimeSinceLastRefreshRequest at 5 minutes, a last fetch at 10:00 UTC
            // and now at 10:03, only 3 minutes have passed, so nothing is fetched and the stored
            // messages are returned.
            if (RefreshFromBackend && now - lastBackendRefresh >= MinTimeSinceLastRefreshRequest)
            {
                var organizationIds = (await Core.AssistedLivingManager.Model.GetAllOrganizations()).Select(o => o.ObjectId).ToList();
                // RefreshAll sends DateTime.MinValue to ask for every message. Otherwise only
                // changes since the last successful fetch are requested.
                AdministrationMessageCollection administrationMessages = await manager.CommunicationServerConnector.GetAdministrationMessages(organizationIds, RefreshAll ? DateTime.MinValue : lastBackendRefresh);

                // Null means the server answered with a non-success status. The timestamp is not
                // advanced, so the next request asks again from the same point.
                if (administrationMessages == null)
                {
                    Logger.Warn(DEBUG_TAG, "Administration messages not returned by the server; the stored ones are shown");
                }
                else
                {
                    // The full set is handed over in one call, while a delta is stored message by
                    // message.
                    if (RefreshAll)
                    {
                        await manager.CommunicationModelManager.StoreAdministrationMessages(administrationMessages);
                    }
                    else
                    {
                        foreach (AdministrationMessage administrationMessage in administrationMessages)
                        {
                            await manager.CommunicationModelManager.StoreAdministrationMessage(administrationMessage);
                        }
                    }
                    // The timestamp is `now`, taken before the fetch. Changes made on the server
                    // while this request runs are therefore fetched again next time instead of
                    // being missed.
                    await Core.Settings.UpdateCoreSetting(CommunicationSettingTypes.AdministrationMessagesLastBackendRefresh, now);
                }
            }

            // This runs whether or not a fetch happened or succeeded, so
            // AdministrationMessagesLastRefresh moves and listeners reload on every request.
            await manager.RefreshAdministrationMessages();

            // The stored messages are read for the logged-in resource, not for every resource.
            AdministrationMessageCollection messages = await manager.CommunicationModelManager.GetAllAdministrationMessages(Core.AssistedLivingManager.Authorization.CurrentUserId);
            messages.Comparer = new AdministrationMessageWrittenAtComparer();

            return new RefreshAdministrationMessagesResponse { AdministrationMessages = messages };
        }
    }
}
