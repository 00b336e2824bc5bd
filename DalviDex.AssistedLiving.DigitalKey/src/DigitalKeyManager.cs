/*
 * Creates the digital key services from the injected shared services, links their events and runs
 * their periodic work. Initialize awaits these steps in order: it registers permission and setting
 * types, initializes storage, registers the server connection and loads firmware data. Each
 * TimerTicked call retries unsubmitted reports at most once every 15 minutes. When the next key
 * expiration time is reached, it also removes expired accesses and schedules the next check.
 * Access refreshes from the sync manager and accesses removed by the expiry check both reload the
 * workspace schedule before AccessesChanged is raised.
 */
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Notifications;
using SharedCore.ResourcePermissions;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Storage.BaseSQLite;
using SharedCore.Time;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Cache;
using DalviDex.AssistedLiving.DigitalKey.Firmwares;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.DigitalKey.Workspace;
using DalviDex.AssistedLiving.DigitalKey.Lighthouse;
using DalviDex.AssistedLiving.DigitalKey.ResourcePermissions;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Model.Cache;
using SharedCore.Discovery;
using SharedCore.Sessions.Transports;
using Xamarin.Forms;

namespace DalviDex.AssistedLiving.DigitalKey
{
	public class DigitalKeyManager
	{
		private const string DEBUG_TAG = nameof(DigitalKeyManager);

		public event AsyncEventHandler CacheUpdated;
		public event AsyncEventHandler AccessesChanged;

		public delegate Task AsyncEventHandler();
		public delegate Task<T> AsyncEventHandler<T>();

		/// <summary>
		/// Held as the concrete type so this class can reach ReportHandler and the
		/// AccessesRefreashed event, while outside callers get only the interface view through
		/// Cache.
		/// </summary>
		internal readonly DigitalKeySyncManager cacheManager; //Interface IDigitalKeyCacheManager due to private parameters
		/// <summary>
		/// Wrapped in Lazy so the DependencyService lookup runs on the first read of
		/// DiscovererFactory or SessionTransportFactory, not during construction.
		/// </summary>
		private readonly Lazy<IDiscovererFactory> discovererFactory;
		private readonly Lazy<ISessionTransportFactory> sessionTransportFactory;

		public DigitalKeyManager(IAssistedLivingAuthorization authorization, IBaseSQLiteStorage baseSQLiteStorage, ISettingsManager settingsManager, IConnectionStatusManager connectionStatusManager, INotificationManager notificationManager, IAnalytics analytics,
							 INativeImplementations nativeImplementations, IPermissionManager permissionManager, IAssistedLivingSyncManager assistedLivingSyncManager)

		{
			NotificationManager = notificationManager;
			Settings = settingsManager;
			ConnectionStatus = connectionStatusManager;
			Permissions = permissionManager;




			// Construction order matters: Authorization, Model and Server are passed into the
			// managers built after them.
			Authorization = new DigitalKeyAuthorization(authorization, Permissions);
			Model = new ModelManager(baseSQLiteStorage, Settings);
			Server = new ServerConnection(Authorization, Settings);
			LightHouseDriveConnector = new LightHouseDriveConnector(Settings);
			cacheManager = new DigitalKeySyncManager(assistedLivingSyncManager, Authorization, Model, Settings, Permissions, Server, ConnectionStatus, analytics, nativeImplementations);
			cacheManager.AccessesRefreashed += OnAccessesUpdated;
			CurrentWorkspace = new WorkspaceManager(Authorization, Model, ConnectionStatus, Settings);
			FirmwareManager = new FirmwareManager(Model, Authorization);
			discovererFactory = new Lazy<IDiscovererFactory>(() => DependencyService.Get<IDiscovererFactory>());
			sessionTransportFactory = new Lazy<ISessionTransportFactory>(() => DependencyService.Get<ISessionTransportFactory>());

			connectionStatusManager.InternetConnectionChanged += ConnectionStatus_InternetConnectionChanged;

		}

		public ModelManager Model { get; }
		public WorkspaceManager CurrentWorkspace { get; }
		public FirmwareManager FirmwareManager { get; }
		public ServerConnection Server { get; }
		public IDigitalKeyAuthorization Authorization { get; }
		public IDigitalKeySyncManager Cache => cacheManager;
		public INotificationManager NotificationManager { get; }
		internal IPermissionManager Permissions { get; }
		internal LightHouseDriveConnector LightHouseDriveConnector { get; }
		internal ISettingsManager Settings { get; }
		internal IConnectionStatusManager ConnectionStatus { get; }
		/// <summary>
		/// Local time of the next allowed report sync. It starts at DateTime.MinValue, so unless it
		/// is set earlier, the first TimerTicked call attempts a sync.
		/// </summary>
		internal DateTime BackgroundSyncReportsTime { get; set; }
		internal IDiscovererFactory DiscovererFactory => discovererFactory.Value;
		internal ISessionTransportFactory SessionTransportFactory => sessionTransportFactory.Value;

		public async Task Initialize()
		{
			DigitalKeyPermissionType.RegisterPermisstionTypes(Permissions);
			await DigitalKeySettingTypes.RegisterCoreSettingTypes(Settings);

			await Model.Initialize();

			Server.Setup();
			ConnectionStatus.AddServer<ServerConnection>(Server);

			await FirmwareManager.Init();

			if (SharedEssentials.GetVersionTracking.IsFirstLaunchForCurrentBuild)
			{
				Logger.Info(DEBUG_TAG, $"Detected first launch for current version {SharedEssentials.GetVersionTracking.CurrentVersion} build {SharedEssentials.GetVersionTracking.CurrentBuild}");
				Logger.Info(DEBUG_TAG, $"Previous version {SharedEssentials.GetVersionTracking.PreviousVersion} build {SharedEssentials.GetVersionTracking.PreviousBuild}");
				// On the first launch of a new build, the stored accesses sync time is reset to
				// the earliest possible UTC value.
				await Settings.UpdateCoreSetting<DateTime>(DigitalKeySettingTypes.AccessesSyncedTime, DateTime.MinValue.ToUniversalTime());
			}

		}
		public async Task TimerTicked()
		{
			// The next slot is set before the sync is attempted, so a failed attempt also waits 15
			// minutes. For example, a tick at 10:00 that throws leaves the next attempt for the
			// first tick after 10:15.
			if (TimeManager.GetTimeLocal() > BackgroundSyncReportsTime)
			{
				BackgroundSyncReportsTime = TimeManager.GetTimeLocal().AddMinutes(15);

				try
				{
					Logger.Debug(DEBUG_TAG, $"Background reporting trying to report unsynchronized objects");
					await cacheManager.ReportHandler.SyncAllUnsubmittedReports();
				}
				catch (Exception exc)
				{
					// Report failures are logged and swallowed so the expiry check below still
					// runs. Exceptions from the expiry check itself are not caught here and reach
					// the caller.
					Logger.Error(DEBUG_TAG, $"Exception during Background reporting: {exc}", exc);
				}
			}

			if (TimeManager.GetTimeUTC() >= Cache.AccessSanitizeTime)
			{
				Logger.Debug(DEBUG_TAG, "Starting sanitize of access objects");
				int numberAccessRemoved = await Model.SanitizeExpiredAccessItemsForAllLocks();
				Logger.Debug(DEBUG_TAG, $"{numberAccessRemoved} access objects removed");
				if (numberAccessRemoved > 0)
				{
					await OnAccessesUpdated();
				}
				// The next check is scheduled for the earliest key expiration. A result of
				// DateTime.MaxValue is treated as no upcoming expiration and replaced by a check
				// 20 hours from now.
				Cache.AccessSanitizeTime = await Model.GetClosestLockKeyExpirationDateTime();

				if (Cache.AccessSanitizeTime == DateTime.MaxValue)
				{
					Cache.AccessSanitizeTime = TimeManager.GetTimeUTC().AddHours(20);
				}
				Logger.Debug(DEBUG_TAG, "Next sanitize update at: " + Cache.AccessSanitizeTime.ToString());
			}
		}

		/// <summary>
		/// Clears every external subscriber of both events and the workspace's active schedule. The
		/// constructor's subscriptions to the sync manager and to internet changes stay in place.
		/// </summary>
		public void Reset()
		{
			CacheUpdated = null;
			AccessesChanged = null;

			CurrentWorkspace.ResetWorkspace();
		}

		private async Task OnCacheUpdate()
		{
			if (CacheUpdated != null)
			{
				await CacheUpdated.Invoke();
			}
		}

		/// <summary>
		/// The workspace reloads its active schedule first, so AccessesChanged subscribers already
		/// see the new ActiveLockAccessSchedules.
		/// </summary>
		private async Task OnAccessesUpdated()
		{
			await CurrentWorkspace.OnAccessesChanged();
			if (AccessesChanged != null)
			{
				await AccessesChanged.Invoke();
			}
		}

		/// <summary>
		/// Only a regained connection matters here. Moving the report timer to DateTime.MinValue
		/// makes the next TimerTicked call retry unsubmitted reports at once instead of waiting out
		/// the 15 minutes.
		/// </summary>
		private void ConnectionStatus_InternetConnectionChanged(object sender, ConnectionStateEventArgs e)
		{
			if (e.HasInternetConnection)
			{
				Logger.Info(DEBUG_TAG, "Internet connection regained, resetting sync time");
				BackgroundSyncReportsTime = DateTime.MinValue;
			}
		}
	}
}
