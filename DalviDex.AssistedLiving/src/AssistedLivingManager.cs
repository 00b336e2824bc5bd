using System;
using System.Net.Http;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Cache;
using DalviDex.AssistedLiving.Notifications;
using DalviDex.AssistedLiving.ResourcePermissions;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using DalviDex.AssistedLiving.Workspace;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Model.EventManager;
using SharedCore.Notifications;
using SharedCore.ResourcePermissions;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using SharedCore.Storage.BaseSQLite;
using SharedCore.Time;

namespace DalviDex.AssistedLiving
{
	/// <summary>
	/// Entry point of the library. It ties together the model, server, cache, notification, permission and settings managers.
	/// </summary>
	public class AssistedLivingManager
	{
		private const string DEBUG_TAG = "AssistedLivingManager";

		#region Public members

		/// <summary>
		/// Gets the model manager.
		/// </summary>
		/// <value>The model manager.</value>
		public ModelManager Model { get; }

		/// <summary>
		/// Gets the workspace manager.
		/// </summary>
		/// <value>The workspace manager.</value>
		public WorkspaceManager CurrentWorkspace { get; }

		/// <summary>
		/// Gets the server connection handler.
		/// </summary>
		/// <value>The server connection handler.</value>
		public ServerConnection Server { get; }

		/// <summary>
		/// Gets the authorization manager.
		/// </summary>
		/// <value>The authorization manager.</value>
		public IAssistedLivingAuthorization Authorization { get; }

		/// <summary>
		/// Gets the cache manager.
		/// </summary>
		/// <value>The cache manager.</value>
		public IAssistedLivingSyncManager Cache => cacheManager;

		/// <summary>
		/// Gets the notification manager.
		/// </summary>
		/// <value>The notification manager.</value>
		public INotificationManager NotificationManager { get; }

		/// <summary>
		/// Gets the permission manager.
		/// </summary>
		/// <value>The permission manager.</value>
		public IPermissionManager Permissions { get; }

		/// <summary>
		/// Gets the settings manager.
		/// </summary>
		/// <value>The settings manager.</value>
		public ISettingsManager Settings { get; }

		#endregion Public members

		#region Internal members

		/// <summary>
		/// Gets the connection status manager.
		/// </summary>
		/// <value>The connection status manager.</value>
		internal IConnectionStatusManager ConnectionStatus { get; }

		#endregion Internal members

		#region Private members

		internal readonly AssistedLivingSyncManager cacheManager;

		internal DateTime BackgroundUpdateTime { get; set; }

		internal DateTime BackgroundSyncReportsTime { get; set; }

		#endregion Private members

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DalviDex.AssistedLiving.AssistedLivingManager"/> class.
		/// </summary>
		/// <param name="baseSQLiteStorage">Base sqlite storage manager.</param>
		/// <param name="settingsManager">Settings manager.</param>
		/// <param name="connectionStatusManager">Connection status manager.</param>
		/// <param name="analytics">Analytics manager.</param>
		/// <param name="nativeImplementations">Native implementations for Base library.</param>
		/// <param name="permissionManager">Permission Manager</param>
		public AssistedLivingManager(IBaseSQLiteStorage baseSQLiteStorage, ISettingsManager settingsManager, IConnectionStatusManager connectionStatusManager, IAnalytics analytics, INativeImplementations nativeImplementations,
			IPermissionManager permissionManager)
		{
			Settings = settingsManager;
			ConnectionStatus = connectionStatusManager;
			Permissions = permissionManager;
			// Construction order follows dependencies: authorization needs permissions, the server
			// needs authorization, and the cache and workspace need nearly everything built before
			// them.
			Authorization = new AssistedLivingAuthorization(Permissions);
			Model = new ModelManager(baseSQLiteStorage, Settings);
			Server = new ServerConnection(Authorization, Settings);
			NotificationManager = new NotificationManager(settingsManager, Server);
			cacheManager = new AssistedLivingSyncManager(Authorization, Model, Settings, Permissions, Server, ConnectionStatus, analytics, nativeImplementations);
			CurrentWorkspace = new WorkspaceManager(Authorization, cacheManager, Model, ConnectionStatus, NotificationManager, Settings);
			// Subscribed last, so the handler can only fire once every manager it relies on is
			// assigned.
			connectionStatusManager.InternetConnectionChanged += ConnectionStatus_InternetConnectionChanged;
		}

		#endregion Constructor

		#region AssistedLivingManaget methods

		/// <summary>
		/// Async delegate types for handlers whose callers need to await the result.
		/// </summary>
		public delegate Task AsyncEventHandler();
		public delegate Task<T> AsyncEventHandler<T>();

		/// <summary>
		/// Initialize the RenritoCore.
		/// </summary>
		public async Task Initialize()
		{
			// Permission and setting types are registered first, because the model, cache and
			// server set-up below read them.
			AssistedLivingPermissionType.RegisterPermisstionTypes(Permissions);
			await AssistedLivingSettingTypes.RegisterCoreSettingTypes(Settings);

			await Model.Initialize();
			await Cache.Initialize();
			Server.Setup();
			// The server is registered with the connection status manager only after Setup has
			// configured it.
			ConnectionStatus.AddServer<ServerConnection>(Server);

			// Setting this to now makes the first report attempt happen on the first tick after
			// start-up.
			BackgroundSyncReportsTime = TimeManager.GetTimeLocal();
			// The first background sync time comes from settings, so a schedule saved earlier
			// survives app restarts.
			BackgroundUpdateTime = Settings.GetNextCacheUpdateTime();
			Logger.Debug("InitCoreValues", "Next Background update at: " + BackgroundUpdateTime.ToString());

			if (SharedEssentials.GetVersionTracking.IsFirstLaunchForCurrentBuild)
			{
				Logger.Info(DEBUG_TAG, $"Detected first launch for current version {SharedEssentials.GetVersionTracking.CurrentVersion} build {SharedEssentials.GetVersionTracking.CurrentBuild}");
				Logger.Info(DEBUG_TAG, $"Previous version {SharedEssentials.GetVersionTracking.PreviousVersion} build {SharedEssentials.GetVersionTracking.PreviousBuild}");
				// Resetting the synced time to MinValue after an update makes the next sync treat
				// all data as never synced.
				await Settings.UpdateCoreSetting(AssistedLivingSettingTypes.DataSyncedTime, DateTime.MinValue.ToUniversalTime());
			}

		}

		/// <summary>
		/// Runs background reporting and background sync when they are due.
		/// </summary>
		public async Task TimerTicked()
		{
			//Try handle unsynced objects and reports
			if (TimeManager.GetTimeLocal() > BackgroundSyncReportsTime)
			{
				// The next attempt is scheduled before the sync runs, so a slow or failing
				// submission still waits 15 minutes and overlapping ticks do not start a second
				// run.
				BackgroundSyncReportsTime = TimeManager.GetTimeLocal().AddMinutes(15);
				try
				{
					Logger.Debug("RenritoPhoneSharedCore.Timer", "Background reporting trying to report unsynchronized objects");
					await cacheManager.ReportHandler.SyncAllUnsubmittedReports();
				}
				catch (Exception ex)
				{
					Logger.Error("RenritoPhoneSharedCore.Timer", $"Exception during Background reporting: {ex}", ex);
				}
			}

			if (TimeManager.GetTimeLocal() > BackgroundUpdateTime)
			{
				Logger.Debug("RenritoPhoneSharedCore.Timer", $"Background update time has passed, doing background sync. Now: {TimeManager.GetTimeLocal()} > {BackgroundUpdateTime}");

				// A full sync is skipped while someone is logged in; it is retried every 15
				// minutes until no user is authorized.
				if (Authorization.IsAuthorized)
				{
					Logger.Debug("RenritoPhoneSharedCore.Timer", $"UserId {Authorization.CurrentUserId} is currently logged in, delaying backgroundupdate 15min.");
					BackgroundUpdateTime = TimeManager.GetTimeLocal().AddMinutes(15);
				}
				else
				{
					// The next time is set only after the sync returns; if it throws, the time
					// stays in the past and the next tick tries again.
					await Cache.DoBackgroundSync();
					// After a successful sync the next one is due 24 hours later, e.g. a sync at
					// 03:10 sets the next run to 03:10 the following day.
					BackgroundUpdateTime = TimeManager.GetTimeLocal().AddHours(24);
				}
				Logger.Debug("RenritoPhoneSharedCore.Timer", "Next Background update at: " + BackgroundUpdateTime.ToString());
			}
		}

		private void ConnectionStatus_InternetConnectionChanged(object sender, ConnectionStateEventArgs e)
		{
			if (e.HasInternetConnection)
			{
				Logger.Info(DEBUG_TAG, "Internet connection regained, resetting sync time");
				// MinValue makes the report check in TimerTicked due on the very next tick instead
				// of waiting out the 15-minute interval.
				BackgroundSyncReportsTime = DateTime.MinValue;
			}
		}

		/// <summary>
		/// Resets the state of the <see cref="T:DalviDex.AssistedLiving.AssistedLivingManager"/> by calling WorkspaceManager.ResetWorkspace.
		/// </summary>
		public void Reset()
		{
			CurrentWorkspace.ResetWorkspace();
		}

		#endregion AssistedLivingManaget methods
	}
}
