/*
 * Wires the communication module together and holds the state its requests share. The constructor
 * builds the authorization first, then the model manager and the server connector, and finally the
 * sync manager, which takes both of those. Init must run before use: it registers the permission
 * and setting types, sets the connector up, adds it to the connection status manager and arms the
 * report timer. TimerTicked then sends unsubmitted read reports through the sync manager's report
 * handler. The refresh requests fill OnlineResources, OfflineResources and the refresh times in
 * the settings, and they raise the two events through this class.
 */
#region ---------- Using Directives ----------------------------------------------------------- //
using System;
using System.Threading.Tasks;

using SharedCore.Logging;
using SharedCore.ResourcePermissions;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Storage.BaseSQLite;
using SharedCore.Time;
using static SharedCore.Helpers.AsyncEventHandlerHelper;

using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Model.Cache;
using DalviDex.AssistedLiving.Communication.Authorization;
using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Communication.Model.Cache;
using DalviDex.AssistedLiving.Communication.Model.Comparers;
using DalviDex.AssistedLiving.Communication.ResourcePermissons;
using DalviDex.AssistedLiving.Communication.Server;
using DalviDex.AssistedLiving.Communication.Settings;
#endregion

namespace DalviDex.AssistedLiving.Communication
{
    /// <summary>
    /// Entry point of the communication module: colleagues online and administration messages.
    /// It follows the assisted-living login through its own authorization and clears its data
    /// with the assisted-living cache.
    /// </summary>
    public class CommunicationManager : ICommunicationManager
    {
        private const string DEBUG_TAG = "CommunicationManager";

        private readonly IPermissionManager permissionManager;
        private readonly IConnectionStatusManager connectionStatusManager;
        private readonly ISettingsManager settingsManager;
        private readonly CommunicationSyncManager cacheManager;

        /// <summary>
        /// Local time after which the next report attempt may start. Each attempt moves it 15
        /// minutes ahead. Until Init sets it, it holds DateTime's default value, so a tick that
        /// came before Init would already pass the check.
        /// </summary>
        private DateTime backgroundSyncReportsTime;

        #region ---------- Constructors --------------------------------------------------------- //
        public CommunicationManager(IBaseSQLiteStorage baseSQLiteStorage,
                                    IPermissionManager permissionManager,
                                    IConnectionStatusManager connectionStatusManager,
                                    ISettingsManager settingsManager,
                                    IAssistedLivingAuthorization assistedLivingAuthorization,
                                    IAssistedLivingSyncManager assistedLivingSyncManager)
        {
            this.permissionManager = permissionManager;
            this.connectionStatusManager = connectionStatusManager;
            this.settingsManager = settingsManager;

            // The order matters: the connector needs Authorization, and the sync manager needs the
            // model manager and the connector, so each object is built before the one that takes
            // it.
            Authorization = new CommunicationAuthorization(assistedLivingAuthorization, permissionManager);
            CommunicationModelManager = new CommunicationModelManager(baseSQLiteStorage, settingsManager);
            CommunicationServerConnector = new CommunicationServerConnector(Authorization, settingsManager);
            cacheManager = new CommunicationSyncManager(assistedLivingSyncManager, CommunicationModelManager, CommunicationServerConnector, connectionStatusManager);
        }
        #endregion

        #region ---------- Events --------------------------------------------------------------- //
        public event EventHandler ResourceOnlineStatusRefreshed;

        public event SingleAsyncEventHandler AdministrationMessagesRefreshed;
        #endregion

        #region ---------- Properties ----------------------------------------------------------- //
        /// <summary>
        /// This is read from the settings on every access. RefreshOnlineResourcesRequest writes it
        /// only after both online fetches succeed, and it compares it with UTC now.
        /// </summary>
        public DateTime OnlineResourcesLastRefresh => settingsManager.GetCoreSetting<DateTime>(CommunicationSettingTypes.LastOnlineResourcesRefresh);

        /// <summary>
        /// RefreshAdministrationMessages moves this on every message request. It is a different
        /// setting from AdministrationMessagesLastBackendRefresh, which decides whether the backend
        /// is asked.
        /// </summary>
        public DateTime AdministrationMessagesLastRefresh => settingsManager.GetCoreSetting<DateTime>(CommunicationSettingTypes.AdministrationMessagesLastRefresh);

        public CommunicationModelManager CommunicationModelManager { get; }

        public CommunicationServerConnector CommunicationServerConnector { get; }

        /// <summary>
        /// Sorted by name, as ResourceNameComparer orders them.
        /// </summary>
        public ResourceOnlineStatusCollection OnlineResources { get; } = new ResourceOnlineStatusCollection { Comparer = new ResourceNameComparer() };

        /// <summary>
        /// It uses the same name ordering as OnlineResources, so both lists read alike.
        /// </summary>
        public ResourceOnlineStatusCollection OfflineResources { get; } = new ResourceOnlineStatusCollection { Comparer = new ResourceNameComparer() };

        public ICommunicationAuthorization Authorization { get; }

        /// <summary>
        /// Cache exposes the same sync manager that the constructor built, seen only through its
        /// interface.
        /// </summary>
        public ICommunicationSyncManager Cache => cacheManager;
        #endregion

        #region ---------- Functions ------------------------------------------------------------ //
        /// <summary>
        /// Registers the permission and setting types, then sets the server connection up and
        /// hands it to the connection status manager.
        /// </summary>
        public async Task Init()
        {
            CommunicationResourcePermissionType.RegisterPermisstionTypes(permissionManager);
            await CommunicationSettingTypes.RegisterCoreSettingTypes(settingsManager);

            CommunicationServerConnector.Setup();
            connectionStatusManager.AddServer<CommunicationServerConnector>(CommunicationServerConnector);

            // The first report attempt happens on the first tick after start-up.
            backgroundSyncReportsTime = TimeManager.GetTimeLocal();
        }

        /// <summary>
        /// Sends the queued read reports, at most once every 15 minutes.
        /// </summary>
        public async Task TimerTicked()
        {
            // The check is strict and uses local time. Example: Init at 08:00:00 and a tick at
            // 08:00:05 gives a run, and the next run can start only after 08:15:05.
            if (TimeManager.GetTimeLocal() > backgroundSyncReportsTime)
            {
                // The next window is set before the await. A tick that arrives while reports are
                // still being sent finds the window closed and starts no second run. A failed run
                // also waits the full 15 minutes.
                backgroundSyncReportsTime = TimeManager.GetTimeLocal().AddMinutes(15);
                try
                {
                    Logger.Debug(DEBUG_TAG, "Background reporting trying to report unsynchronized objects");
                    await cacheManager.ReportHandler.SyncAllUnsubmittedReports();
                }
                catch (Exception exc)
                {
                    // The exception is logged and swallowed, so the timer's caller never sees it.
                    // The reports stay for the next window.
                    Logger.Error(DEBUG_TAG, $"Exception during Background reporting: {exc}", exc);
                }
            }
        }

        public void OnResourceOnlineStatusRefreshed()
        {
            // The handlers run synchronously in the caller with EventArgs.Empty. Without
            // subscribers nothing happens.
            ResourceOnlineStatusRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marks the stored messages as refreshed now and lets the listener reload them.
        /// </summary>
        public async Task RefreshAdministrationMessages()
        {
            // This is stored in UTC, unlike the local time used by the report timer.
            await settingsManager.UpdateCoreSetting(CommunicationSettingTypes.AdministrationMessagesLastRefresh, TimeManager.GetTimeUTC());

            // Without a listener, only the timestamp changes.
            if (AdministrationMessagesRefreshed != null)
            {
                await AdministrationMessagesRefreshed.Invoke();
            }
        }
        #endregion
    }
}
