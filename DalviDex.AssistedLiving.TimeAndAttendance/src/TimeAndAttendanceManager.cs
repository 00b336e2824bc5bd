using System;
using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Logging;
using SharedCore.Notifications;
using SharedCore.ResourcePermissions;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Storage.BaseSQLite;
using SharedCore.Time;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Model.Cache;
using DalviDex.AssistedLiving.TimeAndAttendance.Authorization;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Cache;
using DalviDex.AssistedLiving.TimeAndAttendance.ResourcePermissions;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;
using DalviDex.AssistedLiving.TimeAndAttendance.Settings;
using DalviDex.AssistedLiving.TimeAndAttendance.Workspace;
using ModelManager = DalviDex.AssistedLiving.TimeAndAttendance.Model.ModelManager;

namespace DalviDex.AssistedLiving.TimeAndAttendance
{
    /// <summary>
    /// Sets up the time and attendance services and, on the core timer, reports the workshifts
    /// and activities recorded on the device to the server.
    /// </summary>
    public class TimeAndAttendanceManager
    {
        private const string DEBUG_TAG = nameof(TimeAndAttendanceManager);

        /// <summary>
        /// Workshifts older than this are not loaded, and are removed once fully reported.
        /// </summary>
        internal const int WorkshiftMaxAgeHours = 48;

        public delegate Task<T> AsyncEventHandler<T>();

        internal readonly TimeAndAttendanceSyncManager cacheManager;

        public TimeAndAttendanceManager(IAssistedLivingAuthorization authorization, IBaseSQLiteStorage baseSQLiteStorage, IPermissionManager permissionManager, IConnectionStatusManager connectionStatusManager,
                                        ISettingsManager settingsManager, INotificationManager notificationManager, IAnalytics analytics, IAssistedLivingSyncManager assistedLivingSyncManager)
        {
            Permissions = permissionManager;
            ConnectionStatus = connectionStatusManager;
            Settings = settingsManager;

            Authorization = new TimeAndAttendanceAuthorization(authorization, Permissions);
            Model = new ModelManager(baseSQLiteStorage, Settings);
            Server = new ServerConnection(Authorization, Settings);
            cacheManager = new TimeAndAttendanceSyncManager(assistedLivingSyncManager, Authorization, Model, Settings, Server, ConnectionStatus);
            CurrentWorkspace = new WorkspaceManager(Authorization, cacheManager, Model, notificationManager);
            cacheManager.CacheUpdated += CurrentWorkspace.OnCacheUpdated;

            connectionStatusManager.InternetConnectionChanged += ConnectionStatus_InternetConnectionChanged;
        }

        public ITimeAndAttendanceAuthorization Authorization { get; }
        public ModelManager Model { get; }
        public ServerConnection Server { get; }
        public WorkspaceManager CurrentWorkspace { get; }
        public ITimeAndAttendanceSyncManager Cache => cacheManager;
        internal IPermissionManager Permissions { get; }
        internal IConnectionStatusManager ConnectionStatus { get; }
        internal ISettingsManager Settings { get; }

        /// <summary>
        /// The earliest local time the next report of workshifts and activities is sent.
        /// </summary>
        internal DateTime NextReportTime { get; set; }

        /// <summary>
        /// Permission and setting types are registered before Model and Server start.
        /// </summary>
        public async Task Initialize()
        {
            TimeAndAttendancePermissionType.RegisterPermisstionTypes(Permissions);
            await TimeAndAttendanceSettingTypes.RegisterCoreSettingTypes(Settings);

            await Model.Initialize();

            Server.Setup();
            ConnectionStatus.AddServer<ServerConnection>(Server);
        }

        /// <summary>
        /// Meant to be called on every core timer tick. While logged in and connected, each tick
        /// sends what is not yet reported; after a failed or partial report the next attempt waits
        /// a minute. Fully reported workshifts past the age limit are removed.
        /// </summary>
        public async Task TimerTicked()
        {
            if (!Authorization.IsAuthorized || TimeManager.GetTimeLocal() < NextReportTime)
            {
                return;
            }

            NextReportTime = TimeManager.GetTimeLocal().AddMinutes(1);
            try
            {
                if (await ConnectionStatus.GetConnectionStatus<ServerConnection>(true) == ServerConnectionState.ConnectionReady
                    && await cacheManager.ReportWorkshiftsAndActivities())
                {
                    NextReportTime = DateTime.MinValue;
                }
                await cacheManager.RemoveReportedWorkshiftsOlderThan(TimeManager.GetTimeUTC().AddHours(-WorkshiftMaxAgeHours));
            }
            catch (Exception exc)
            {
                Logger.Error(DEBUG_TAG, $"Exception during reporting of workshifts and activities: {exc}", exc);
            }
        }

        /// <summary>
        /// Setting MinValue makes the next TimerTicked report right away.
        /// </summary>
        private void ConnectionStatus_InternetConnectionChanged(object sender, ConnectionStateEventArgs e)
        {
            if (e.HasInternetConnection)
            {
                Logger.Info(DEBUG_TAG, "Internet connection regained, resetting report time");
                NextReportTime = DateTime.MinValue;
            }
        }
    }
}
