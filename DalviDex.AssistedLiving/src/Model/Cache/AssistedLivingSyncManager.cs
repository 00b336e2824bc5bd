/*
 * Keeps the local database cache in step with the server by downloading settings, organizations,
 * clients, resources, groups, permissions, role types and client messages, mapping each JSON
 * object to a model object through the server connection's mapper and storing it through the model
 * manager or permission manager. A full sync runs inside one database transaction. It clears the
 * cache, stores settings and then organizations, runs four further downloads concurrently, then
 * client messages and the bookkeeping, and commits on success or rolls back and rethrows on any
 * exception. The organization list from the latest sync, or from the database after Initialize, is
 * held in memory, and the client, resource, group and message downloads are all scoped to its ids.
 * Settings hold the last sync time, which IsCacheValid compares with the server-provided cache
 * duration, and a smoothed sync duration used for the progress message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.Settings;
using SharedCore;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Logging.Lighthouse;
using SharedCore.ResourcePermissions;
using SharedCore.ResourcePermissions.Model;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using SharedCore.Time;

using Xamarin.Essentials;

namespace DalviDex.AssistedLiving.Model.Cache
{
	/// <summary>
	/// Synchronization manager.
	/// </summary>
	internal class AssistedLivingSyncManager : IAssistedLivingSyncManager
	{
		/// <summary>
		/// Log tag for the timing messages around each download and store step; DEBUG_TAG below
		/// covers the overall sync flow.
		/// </summary>
		private static readonly string PROFILE_TAG = "PROFILING";
		private const string DEBUG_TAG = "FastCacheManager";

		//SErvices
		private readonly ModelManager modelManager;
		private readonly ISettingsManager settingsManager;
		private readonly IPermissionManager permissionManager;
		private readonly ServerConnection serverConnection;
		private readonly IConnectionStatusManager connectionStatusManager;
		private readonly IAnalytics analyticsManager;
		private readonly INativeImplementations nativeImplementations;
		private readonly IAssistedLivingAuthorization authurization;

		//Result of latest sync
		protected readonly OrganizationCollection organizationsSynced;

		/// <summary>
		/// Raised at the start of SynchronizeCache with a text that includes the estimated sync
		/// time, but only once an earlier sync has stored an estimate above zero.
		/// </summary>
		public event EventHandler<CoreStatusUpdateEventArgs> CacheStatusUpdate;
		public event AsyncEventHandlerHelper.MultiAsyncEventHandler<JSONSettings> OnSettingsSynced;
		public event AsyncEventHandlerHelper.MultiAsyncEventHandler<List<JSONGroup>> OnGroupsSynced;
		/// <summary>
		/// OnCacheSynchronizing receives the freshly synced organizations while the transaction is
		/// still open, before DataSyncedTime is written and before commit.
		/// </summary>
		public event AsyncEventHandlerHelper.MultiAsyncEventHandler<OrganizationCollection> OnCacheSynchronizing;
		public event AsyncEventHandlerHelper.MultiAsyncEventHandler OnCacheSynchronizeCompleted;
		public event AsyncEventHandlerHelper.MultiAsyncEventHandler OnCacheClear;
		public event AsyncEventHandlerHelper.MultiAsyncEventHandler OnFullCacheClear;
		/// <summary>
		/// True only while DoBackgroundSync runs, and reset in its finally block whatever the
		/// outcome; calling SynchronizeCache directly does not set it.
		/// </summary>
		public bool BackgroundSyncInProgress { get; private set; }

		/// <summary>
		/// The organization list starts empty, so SynchronizeClientMessages called before
		/// Initialize or a sync throws CacheNoOrganization.
		/// </summary>
		internal AssistedLivingSyncManager(IAssistedLivingAuthorization userIdentification,
			ModelManager model,
			ISettingsManager settings,
			IPermissionManager permission,
			ServerConnection server,
			IConnectionStatusManager connectionStatus,
			IAnalytics analytics,
			INativeImplementations native)
		{
			this.modelManager = model;
			this.settingsManager = settings;
			this.permissionManager = permission;
			serverConnection = server;
			connectionStatusManager = connectionStatus;
			analyticsManager = analytics;
			nativeImplementations = native;
			authurization = userIdentification;
			organizationsSynced = new OrganizationCollection();
			// The report handler is built from the same model, server and connection status
			// services and exposed through ReportHandler.
			ReportHandler = new AssistedLivingReportHandler(model, server, connectionStatusManager);
		}

		internal IReportHandler ReportHandler { get; }

		/// <summary>
		/// Run body of initialization for synchronization manager.
		/// </summary>
		public async Task Initialize()
		{
			// Loads the organizations already stored in the database into the in-memory list, so
			// client messages can be synced without a new full sync; the list is cleared first so
			// repeated calls don't duplicate entries.
			var tmpOrgs = await modelManager.GetAllOrganizations();
			organizationsSynced.Clear();
			organizationsSynced.AddRange(tmpOrgs);
			Logger.Info(DEBUG_TAG, $"Populated OrganizationsSynced with {organizationsSynced.Count}");
		}

		/// <summary>
		/// Returns if the cache of all requered data is valid or require a re-sync.
		/// </summary>
		/// <returns><c>true</c>, if cache valid was ised, <c>false</c> otherwise.</returns>
		public bool IsCacheValid()
		{
			// The cache is valid only when a sync time has been stored and the cache duration, in
			// minutes, has not yet passed since then. For example, a sync at 08:00 UTC with a
			// duration of 60 stays valid until 09:00 UTC, and at 09:01 this returns false.
			Logger.Info(DEBUG_TAG, "Checking if cache is valid:");
			var lastSyncTime =
				settingsManager.GetCoreSetting<DateTime>(
					AssistedLivingSettingTypes.DataSyncedTime);

			Logger.Debug(DEBUG_TAG,
				$"Latest data Utc sync time {lastSyncTime}");

			// A stored time equal to the setting's default, converted to its declared type, means
			// no sync has completed, so the cache is reported invalid.
			if (lastSyncTime.Equals(
				Convert.ChangeType(
					AssistedLivingSettingTypes.DataSyncedTime.DefaultValue,
					AssistedLivingSettingTypes.DataSyncedTime.ValueType)))
			{
				return false;
			}

			var cacheDuration = settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.CacheDuration);

			Logger.Debug(DEBUG_TAG,
										$"Cache valid duration {cacheDuration}");

			// A duration of zero makes the cache always invalid; DownloadAndStoreSettings stores
			// 10080 minutes (seven days) in place of a zero from the server.
			if (cacheDuration != 0)
			{
				var cacheValidTo = lastSyncTime.AddMinutes(cacheDuration);
				Logger.Debug(DEBUG_TAG, "CacheValidTo Utc:" + cacheValidTo.ToString() + " current time Utc :" + TimeManager.GetTimeUTC().ToString());

				if (TimeManager.GetTimeUTC() > cacheValidTo)
				{
					Logger.Info(DEBUG_TAG,
											$"Cache NOT valid du to: {TimeManager.GetTimeUTC()} > {cacheValidTo.ToString()}");
					return false;
				}
				else
				{
					Logger.Info(DEBUG_TAG, $"Cache IS valid.");
					return true;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Checks that the server is online before a full sync, and turns every failure, including
		/// being offline, into a logged false result, so callers of this method never receive an
		/// exception.
		/// </summary>
		public async Task<bool> DoBackgroundSync()
		{
			try
			{
				analyticsManager.TrackEvent("Background sync invoked");

				BackgroundSyncInProgress = true;

				Logger.Debug("CacheManager", "BackgroundUpdate started...");

				var status = await connectionStatusManager.GetConnectionStatus<ServerConnection>();

				if (status != ServerConnectionState.Online)
				{
					// Thrown straight into the catch below, which logs it and returns false.
					throw new SharedCoreException(SharedCoreErrorCode.ServerInvalidConnectionState);
				}

				return await SynchronizeCache();
			}
			catch (Exception ex)
			{
				Logger.Error("CacheManager", $"BackgroundUpdate exception: {ex}", ex);
				return false;
			}
			finally
			{
				BackgroundSyncInProgress = false;
			}
		}

		/// <summary>
		/// Downloads and stores all required data in DB.
		/// </summary>
		public async Task<bool> SynchronizeCache()
		{
			Logger.Info(DEBUG_TAG, "Starting to Sync All");

			// Remaining time is shown only once a previous sync has stored an estimate; the format
			// "m'm 's's'" renders, for example, 82 seconds as 1m 22s.
			if (settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.SyncAllTimeTaken) > 0)
			{
				CacheStatusUpdate?.Invoke(this, new CoreStatusUpdateEventArgs($"{SharedResources.Resources.SharedResource.SyncingWithServer} {Environment.NewLine} {SharedResources.Resources.SharedResource.SyncingWithServerTimeLeft} {TimeSpan.FromSeconds(settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.SyncAllTimeTaken)).ToString("m'm 's's'")}"));
			}

			var stopwatch = new Stopwatch();
			stopwatch.Start();

			Exception caughtSyncException = null;
			// Everything from clearing the cache to sanitizing the convenience list runs in this
			// one transaction, so on failure the clearing and all the new data are rolled back
			// together.
			await modelManager.BeginTransaction();
			try
			{
				// The cache is cleared inside the transaction, and the OnCacheClear handlers run
				// as part of it.
				await ClearCacheData();

				Logger.Debug(DEBUG_TAG, "Starting cache update");

				await DownloadAndStoreSettings();

				var tmpOrgs = await DownloadAndStoreOrganizations();
				// The in-memory list is replaced here and keeps the downloaded organizations even
				// if a later step rolls the transaction back.
				organizationsSynced.Clear();
				organizationsSynced.AddRange(tmpOrgs);

				// Each task starts as the list is built, so all four run concurrently against the
				// same open transaction; awaiting WhenAll waits for all of them and rethrows if
				// any failed.
				var nextTasks = new List<Task>()
				{
					DownloadAndStoreClients(),
					DownloadAndStoreResources(),
					DownloadAndStoreGroups(),
					DownloadAndStorePermissionsAndRoleTypes()
				};

				await Task.WhenAll(nextTasks);

				// When the authorization enables client messages, this needs the online state and
				// the organization list, and a failure here aborts the whole sync.
				await CheckAndSyncClientMessages();

				await AsyncEventHandlerHelper.InvokeAllAsync(OnCacheSynchronizing, organizationsSynced);

				// The sync time is written before commit; on failure its in-memory value is
				// reloaded below.
				await settingsManager.UpdateCoreSetting<DateTime>(AssistedLivingSettingTypes.DataSyncedTime, TimeManager.GetTimeUTC());

				Logger.Debug(DEBUG_TAG, "Starting sanitize of client convenience mappings");

				// Runs only on the LastVisited list, after all clients have been stored.
				var removed = await modelManager.SanitizeClientConvenienceList(ClientConvenienceListType.LastVisited);

				Logger.Debug(DEBUG_TAG, $"{removed.ToString()} client convenience mappings removed");
			}
			catch (AssistedLivingException ex)
			{
				// The two catch blocks differ only in their log text; the exception is kept so the
				// rollback can be awaited before it is rethrown to the caller.
				Logger.Error(DEBUG_TAG, $"AssistedLivingExceptionException while syncing BasicData: {ex}", ex);
				caughtSyncException = ex;
			}
			catch (Exception e)
			{
				Logger.Error(DEBUG_TAG, $"Exception while syncing BasicData; {e}", e);
				caughtSyncException = e;
			}

			//Rollback on everything if an exception exist
			if (caughtSyncException != null)
			{
				Logger.Warn(DEBUG_TAG, "Rollback on transaction and relay exception!");
				await modelManager.RollbackTransaction();

				//reload settings previous time, because it is stored in-memeory
				await settingsManager.ReloadCachedCoreSetting(AssistedLivingSettingTypes.DataSyncedTime);
				throw caughtSyncException;
			}

			Logger.Info(DEBUG_TAG, "Database transaction commit started");
			// Commit happens only when no step has thrown.
			await modelManager.CommitTransaction();
			Logger.Info(DEBUG_TAG, "Database transaction commit completed");

			stopwatch.Stop();

			var oldTime = settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.SyncAllTimeTaken);

			// The estimate weights the previous value at 70% and this run at 30%, so an old 100 s
			// and a 40 s run give 70 + 12 = 82 s. With no earlier value the elapsed time is used
			// as is, and the cast to int drops any fraction.
			var estimate = oldTime > 0
							? (oldTime * 0.7) + (stopwatch.Elapsed.TotalSeconds * 0.3)
							: stopwatch.Elapsed.TotalSeconds;

			await settingsManager.UpdateCoreSetting<int>(
				AssistedLivingSettingTypes.SyncAllTimeTaken,
				(int)estimate);

			// Completion handlers run after commit, so they see the committed data.
			if (OnCacheSynchronizeCompleted != null)
			{
				await AsyncEventHandlerHelper.InvokeAllAsync(OnCacheSynchronizeCompleted);
			}

			Logger.Info(DEBUG_TAG, "Sync all Completed");

			// Analytics records the whole seconds of this run, not the smoothed estimate.
			analyticsManager.TrackEvent("Cache Sync All Completed", new System.Collections.Generic.Dictionary<string, string>() { { "TimeTaken", ((int)stopwatch.Elapsed.TotalSeconds).ToString() } });

			return true;
		}

		/// <summary>
		/// Downloads and stores all required data in DB.
		/// </summary>
		public async Task<bool> SynchronizeResources()
		{
			// Refreshes only organizations and resources in their own transaction, without
			// checking connection state or clearing the cache. Any exception rolls back and is
			// rethrown, and the sync time and duration estimate are left unchanged.
			Logger.Info("ServerConnection.SyncResources", "Starting to Sync Resources");

			Exception caughtSyncException = null;
			await modelManager.BeginTransaction();

			try
			{
				var tmpOrgs = await DownloadAndStoreOrganizations();
				organizationsSynced.Clear();
				organizationsSynced.AddRange(tmpOrgs);

				await DownloadAndStoreResources();
			}
			catch (Exception e)
			{
				Logger.Error("ServerConnection.SyncResources", $"Exception while sync resources; {e}", e);
				caughtSyncException = e;
			}

			//Rollback on everything if an exception exist
			if (caughtSyncException != null)
			{
				Logger.Warn("ServerConnection.SyncResources", "Rollback on transaction and relay exception!");
				await modelManager.RollbackTransaction();

				throw caughtSyncException;
			}

			await modelManager.CommitTransaction();

			Logger.Info("ServerConnection.SyncResources", "Sync all Completed");

			return true;
		}

		/// <summary>
		/// Can run on its own outside any transaction, or inside the open one when called from
		/// SynchronizeCache. It requires the online state and a non-empty organization list from
		/// Initialize or an earlier sync, and it logs and rethrows any failure.
		/// </summary>
		public async Task<bool> SynchronizeClientMessages()
		{
			Logger.Info(DEBUG_TAG, "Starting to Sync Client Messages");
			try
			{
				var status = await connectionStatusManager.GetConnectionStatus<ServerConnection>();

				if (status != ServerConnectionState.Online)
				{
					throw new SharedCoreException(SharedCoreErrorCode.ServerInvalidConnectionState);
				}

				Logger.Debug(DEBUG_TAG, "Starting update Client Messages");
				await DownloadAndStoreClientMessages(organizationsSynced);
			}
			catch (Exception ex)
			{
				Logger.Error(DEBUG_TAG, $"Exception while syncing Client Messages; {ex}", ex);
				throw;
			}

			Logger.Info(DEBUG_TAG, "Sync Client Messages Completed");
			return true;
		}

		/// <summary>
		/// Clears the cache through the model manager and then awaits the OnCacheClear handlers;
		/// ClearAllData does the same with the full clear and OnFullCacheClear.
		/// </summary>
		public async Task ClearCacheData()
		{
			Logger.Debug(DEBUG_TAG, "Removing old cache");
			await modelManager.ClearCacheData();

			await AsyncEventHandlerHelper.InvokeAllAsync(OnCacheClear);
		}

		public async Task ClearAllData()
		{
			Logger.Debug(DEBUG_TAG, "Removing old cache");
			await modelManager.ClearAllData();

			await AsyncEventHandlerHelper.InvokeAllAsync(OnFullCacheClear);
		}

		/// <summary>
		/// A null response leaves every stored setting unchanged and raises no event, while a
		/// response without a Settings object throws.
		/// </summary>
		internal async Task DownloadAndStoreSettings()
		{
			Logger.Info(PROFILE_TAG, "Downloading App Settings...");
			var appSettingsResponse = await serverConnection.GetAppSettings();
			Logger.Info(PROFILE_TAG, "App Settings downloaded");

			if (appSettingsResponse != null)
			{
				Logger.Info(PROFILE_TAG, "Storing App Settings");

				if (appSettingsResponse.Settings == null)
				{
					throw new ArgumentNullException("AppSettingsResponse.Settings");
				}

				await settingsManager.UpdateCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.InitiateSamlSsoUrl, appSettingsResponse.Settings.InitiateSamlSsoUrl);

				// Server tab codes 0, 1 and 2 map to Clients, SearchLock and VisitedClients; any
				// other value falls back to Clients.
				switch (appSettingsResponse.Settings.DefaultTab)
				{
					case 0:
						await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.DefaultTab, DefaultClientsTab.Clients);
						break;
					case 1:
						await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.DefaultTab, DefaultClientsTab.SearchLock);
						break;
					case 2:
						await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.DefaultTab, DefaultClientsTab.VisitedClients);
						break;
					default:
						await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.DefaultTab, DefaultClientsTab.Clients);
						break;
				}

				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.LoginMethodType,
					EnumUtils.ParseEnum(appSettingsResponse.Settings.LoginMethod.ToString(), DalviDex.AssistedLiving.Settings.LoginMethod.Basic));

				await settingsManager.UpdateCoreSetting(SharedSettingTypes.LoginNameCharactersType,
					EnumUtils.ParseEnum(appSettingsResponse.Settings.LoginNameCharacters, LoginNameCharacters.Numeric));

				await settingsManager.UpdateCoreSetting(SharedSettingTypes.PasswordCharactersType,
					EnumUtils.ParseEnum(appSettingsResponse.Settings.PasswordCharacters, PasswordCharacters.Numeric));

				// A zero cache duration from the server is stored as 10080 minutes, since
				// IsCacheValid would otherwise treat the cache as never valid.
				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.CacheDuration,
					appSettingsResponse.Settings.CacheDuration == 0 ? 10080 : appSettingsResponse.Settings.CacheDuration);

				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.LockScreenDelay,
					appSettingsResponse.Settings.LockScreenDelay);

				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.UpdateHourStart,
					appSettingsResponse.Settings.RefreshDataFromHour);

				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.UpdateHourRandomDelay,
					appSettingsResponse.Settings.RefreshDataRandomDelay);

				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.RequireAutomaticTimeAndTimeZone,
					appSettingsResponse.Settings.RequireAutomaticTimeAndTimeZone);

				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.ServerTimeZoneInfoId,
					appSettingsResponse.Settings.ServerTimeZoneInfoId);

				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.LighthouseServerUrl,
					appSettingsResponse.Settings.UrlToLogServer);

				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.LighthouseLogLevel,
					appSettingsResponse.Settings.LogLevel);

				// Remote logging is enabled exactly when the log level is above zero.
				await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.LighthouseEnabled,
					appSettingsResponse.Settings.LogLevel > 0);

				Logger.Info(PROFILE_TAG, "Storing App Settings Complete");

				var devOs = nativeImplementations.GetOperatingSystem();

				// The logging target combines the values just stored with the license key,
				// identifier and app version already held in settings.
				var lighthouseConfig = new LighthouseTargetConfig
				{
					IsEnabled = appSettingsResponse.Settings.LogLevel > 0,
					SystemIdentifier = settingsManager.GetCoreSetting<string>(SharedSettingTypes.LicenseKey),
					DeviceIdentifier = settingsManager.GetCoreSetting<string>(SharedSettingTypes.Identifier),
					ServerUrl = settingsManager.GetCoreSetting<string>(AssistedLivingSettingTypes.LighthouseServerUrl),
					LogLevel = settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.LighthouseLogLevel),
					DeviceModel = SharedEssentials.GetDeviceInfo.Model,
					DeviceOSVersion = $"{devOs.ReleaseVer} {devOs.Id} {devOs.Incremental}",
					SoftwareVersion = settingsManager.GetCoreSetting<string>(SharedSettingTypes.AppVersion)
				};

				Logger.ConfigureLighthouse(lighthouseConfig); //Should be done every time in case of changed settings

				// Handlers receive the raw server settings after all values have been stored.
				await AsyncEventHandlerHelper.InvokeAllAsync(OnSettingsSynced, appSettingsResponse.Settings);
			}
		}

		/// <summary>
		/// Maps and stores every organization and returns the mapped list for the caller to place
		/// in organizationsSynced. An empty server list throws PhoneNotInOrganisation, which
		/// SynchronizeCache catches and rethrows after rollback.
		/// </summary>
		private async Task<List<Organization>> DownloadAndStoreOrganizations()
		{
			Logger.Info(PROFILE_TAG, "Downloading Organizations");
			var orgResponse = await serverConnection.GetOrganizations();
			Logger.Info(PROFILE_TAG, "Organizations downloaded");

			if (orgResponse.Organizations.Count == 0)
			{
				throw new AssistedLivingException(AssistedLivingErrorCode.PhoneNotInOrganisation);
			}

			Logger.Info(PROFILE_TAG, "Storing " + orgResponse.Organizations.Count.ToString() + " organizations to DB");

			var organizations = new List<Organization>();
			foreach (var r in orgResponse.Organizations)
			{
				organizations.Add(serverConnection.Mapper.MapToModel<JSONOrganization, Organization>(r));
			}

			await modelManager.StoreOrganizations(organizations);

			Logger.Info(PROFILE_TAG, "Storing organizations completed");

			return organizations;
		}

		/// <summary>
		/// Fetches clients for all synced organization ids. Addresses, comments and phone numbers
		/// arrive nested in each client; they are flattened into separate collections, each tagged
		/// with the parent's server id, and stored after the clients.
		/// </summary>
		private async Task DownloadAndStoreClients()
		{
			if (organizationsSynced.Count == 0)
			{
				throw new SharedCoreException(SharedCoreErrorCode.CacheNoOrganization);
			}

			Logger.Info(PROFILE_TAG, "Downloading Clients");
			var clientsResponse = await serverConnection.GetClients(organizationsSynced.Select(o => o.ObjectId).ToList());
			Logger.Info(PROFILE_TAG, "Clients downloaded");

			Logger.Info(PROFILE_TAG, "Storing " + clientsResponse.Clients.Count.ToString() + " clients to DB");

			var clients = new ClientCollection();

			var clientAddresses = new ClientAddressCollection();
			var clientPhonenumbers = new ClientPhoneNumberCollection();
			var clientComments = new ClientCommentCollection();

			foreach (var r in clientsResponse.Clients)
			{
				clients.Add(serverConnection.Mapper.MapToModel<JsonClient, Client>(r));

				foreach (var c in r.Addresses)
				{
					var clientAddress = serverConnection.Mapper.MapToModel<JSONClientAddress, ClientAddress>(c);

					clientAddress.ClientId = r.Id;

					clientAddresses.Add(clientAddress);
				}

				foreach (var c in r.Comments)
				{
					var clientComment = serverConnection.Mapper.MapToModel<JSONClientComment, ClientComment>(c);

					clientComment.ClientId = r.Id;

					clientComments.Add(clientComment);
				}

				foreach (var c in r.PhoneNumbers)
				{
					var clientPhoneNumber = serverConnection.Mapper.MapToModel<JSONClientPhoneNumber, ClientPhoneNumber>(c);

					clientPhoneNumber.ClientId = r.Id;

					clientPhonenumbers.Add(clientPhoneNumber);
				}
			}

			await modelManager.StoreClients(clients);

			await modelManager.StoreClientAddresses(clientAddresses);

			await modelManager.StoreClientPhoneNumbers(clientPhonenumbers);

			await modelManager.StoreClientComments(clientComments);

			Logger.Info(PROFILE_TAG, "Storing clients completed");
		}

		/// <summary>
		/// For each resource, every organization role yields one resource–organization row and one
		/// resource–organization–role row, so a resource with two roles in one organization gets
		/// two organization rows with the same pair. Role mappings go to the permission manager,
		/// not the model manager.
		/// </summary>
		private async Task DownloadAndStoreResources()
		{
			if (organizationsSynced.Count == 0)
			{
				throw new SharedCoreException(SharedCoreErrorCode.CacheNoOrganization);
			}

			Logger.Info(PROFILE_TAG, "Downloading Resources");

			var resources = await serverConnection.GetResources(organizationsSynced.Select(o => o.ObjectId).ToList());
			Logger.Info(PROFILE_TAG, "Resources downloaded");

			Logger.Info(PROFILE_TAG, "Storing " + resources.Resources.Count.ToString() + " resources to DB");

			var resourcesToStore = new List<Resource>();
			var resourceOrganizationRoleTypeMappings = new ResourceOrganizationRoleTypeMappingCollection();
			var resourceOrganizationMapping = new ResourceOrganizationMappingCollection();

			foreach (var r in resources.Resources)
			{
				resourcesToStore.Add(serverConnection.Mapper.MapToModel<JSONResource, Resource>(r));

				foreach (var organizationRole in r.OrganizationRoles)
				{
					resourceOrganizationMapping.Add(new ResourceOrganizationMapping
					{
						ResourceId = r.Id,
						OrganizationId = organizationRole.OrganizationId
					});

					resourceOrganizationRoleTypeMappings.Add(new ResourceOrganizationRoleTypeMapping
					{
						ResourceId = r.Id,
						OrganizationId = organizationRole.OrganizationId,
						RoleTypeId = organizationRole.RoleTypeId
					});
				}
			}

			await modelManager.StoreResources(resourcesToStore);
			await modelManager.StoreResourceOrganizationMappings(resourceOrganizationMapping);
			await permissionManager.SetResourceRoleTypeMappings(resourceOrganizationRoleTypeMappings);

			Logger.Info(PROFILE_TAG, "Storing resources completed");
		}

		/// <summary>
		/// Groups are renumbered locally: the nth group in the response gets id "n" and name
		/// "Groupn", so the third becomes "3" and "Group3". The id is written into the JSON object
		/// itself, so the resource and client relations and the OnGroupsSynced handlers all see the
		/// new ids. Relations are updated for each group before the groups themselves are stored.
		/// </summary>
		private async Task DownloadAndStoreGroups()
		{
			if (organizationsSynced.Count == 0)
			{
				throw new SharedCoreException(SharedCoreErrorCode.CacheNoOrganization);
			}

			Logger.Info(PROFILE_TAG, "Downloading Groups");

			var groupsResponse = await serverConnection.GetGroups(organizationsSynced.Select(o => o.ObjectId).ToList());
			Logger.Info(PROFILE_TAG, "Groups downloaded");

			Logger.Info(PROFILE_TAG, "Storing " + groupsResponse.Groups.Count.ToString() + " groups to DB");

			var groups = new GroupCollection();
			var grpId = 0;

			foreach (var r in groupsResponse.Groups)
			{
				grpId++;
				r.Id = grpId.ToString();
				var group = serverConnection.Mapper.MapToModel<JSONGroup, Group>(r);
				group.Name = "Group" + grpId.ToString();

				groups.Add(group);

				if (r.ResourceIds != null)
				{
					await modelManager.UpdateResourceRelationsToGroup(r.Id, r.ResourceIds);
				}

				if (r.ClientIds != null)
				{
					await modelManager.UpdateClientRelationsToGroup(r.Id, r.ClientIds);
				}
			}

			await modelManager.StoreGroups(groups);

			await AsyncEventHandlerHelper.InvokeAllAsync(OnGroupsSynced, groupsResponse.Groups);
			Logger.Info(PROFILE_TAG, "Storing groups completed");
		}

		/// <summary>
		/// Permissions and role types are downloaded one after the other. Each role type's
		/// permission list becomes mapping rows that pair the mapped role type's ObjectId with each
		/// permission's Value, and all three collections go to the permission manager in a single
		/// call.
		/// </summary>
		private async Task DownloadAndStorePermissionsAndRoleTypes()
		{
			Logger.Info(PROFILE_TAG, "Downloading Permissions");
			var permissionsResponse = await serverConnection.GetPermissions();
			Logger.Info(PROFILE_TAG, "Permissions downloaded");

			Logger.Info(PROFILE_TAG, "Downloading RoleTypes");
			var roleTypesResponse = await serverConnection.GetRoleTypes();
			Logger.Info(PROFILE_TAG, "RoleTypes downloaded");

			Logger.Info(PROFILE_TAG, $"Storing {roleTypesResponse.RoleTypes.Count} RoleTypes and {permissionsResponse.Permissions.Count} Permissions to DB");

			var permissionsToStore = new ResourcePermissionCollection();
			// When the response has no permissions, an empty collection is still passed on.
			if (permissionsResponse != null && permissionsResponse.Permissions.Count > 0)
			{
				foreach (var r in permissionsResponse.Permissions)
				{
					permissionsToStore.Add(serverConnection.Mapper.MapToModel<JSONPermission, ResourcePermission>(r));
				}
			}
			else
			{
				Logger.Info(PROFILE_TAG, "No Permissions Downloaded");
			}

			var roleTypesToStore = new RoleTypeCollection();
			var roleTypesPermissionsMappings = new RoleTypePermissionMappingCollection();

			foreach (var r in roleTypesResponse.RoleTypes)
			{
				var roleType = serverConnection.Mapper.MapToModel<JSONRoleType, RoleType>(r);
				roleTypesToStore.Add(roleType);

				foreach (var permission in r.Permissions)
				{
					roleTypesPermissionsMappings.Add(new RoleTypePermissionMapping
					{
						RoleTypeId = roleType.ObjectId,
						PermissionId = permission.Value
					});
				}
			}

			await permissionManager.SetPermissions(permissionsToStore, roleTypesToStore, roleTypesPermissionsMappings);

			Logger.Info(PROFILE_TAG, "Storing RoleTypes and Permissions completed");
		}

		/// <summary>
		/// When the server returns null, the stored messages are left in place; otherwise all
		/// stored messages are removed and replaced by the downloaded set. Each read-by entry is
		/// attached to its message and given the mapped message's ObjectId.
		/// </summary>
		private async Task DownloadAndStoreClientMessages(OrganizationCollection organisations)
		{
			if (organisations.Count == 0)
			{
				throw new SharedCoreException(SharedCoreErrorCode.CacheNoOrganization);
			}

			Logger.Info(PROFILE_TAG, "Downloading ClientMessages");
			var clientMessagesResponse = await serverConnection.GetClientMessages(organisations.Select(o => o.ObjectId).ToList());
			Logger.Info(PROFILE_TAG, "ClientMessages downloaded");

			if (clientMessagesResponse == null)
			{
				Logger.Info(PROFILE_TAG, "ClientMessages not returned by server, probably missing support for ClientMessages.");
				return;
			}

			Logger.Info(PROFILE_TAG, "Processing " + clientMessagesResponse.ClientMessages.Count.ToString() + " ClientMessages to DB");

			var clientMessages = new ClientMessageCollection();

			var clientMessageReadBy = new ClientMessageReadByCollection();

			foreach (var clientMessage in clientMessagesResponse.ClientMessages)
			{
				var mappedClientMessage = serverConnection.Mapper.MapToModel<JsonClientMessage, ClientMessage>(clientMessage);
				mappedClientMessage.ReadBy = new ClientMessageReadByCollection();

				foreach (var clientMessageRead in clientMessage.ReadBy)
				{
					var mappedClientMessageReadBy = serverConnection.Mapper.MapToModel<JsonClientMessageReadBy, ClientMessageReadBy>(clientMessageRead);

					mappedClientMessageReadBy.ClientMessageId = mappedClientMessage.ObjectId;

					mappedClientMessage.ReadBy.Add(mappedClientMessageReadBy);
				}

				clientMessages.Add(mappedClientMessage);
			}

			Logger.Info(PROFILE_TAG, $"Storing {clientMessages.Count} ClientMessages and {clientMessageReadBy.Count} ClientMessagesReadBy to DB...");
			await modelManager.RemoveAllClientMessages();

			await modelManager.StoreClientMessages(clientMessages);

			Logger.Info(PROFILE_TAG, "Storing ClientMessages completed");
		}

		/// <summary>
		/// Starts a client message sync only when the current authorization enables client
		/// messages; otherwise it returns a completed task, and SynchronizeCache continues without
		/// them.
		/// </summary>
		[Obsolete("Temporary solution")]
		private Task CheckAndSyncClientMessages()
		{
			if (authurization.Permissions.EnableClientMessages)
			{
				return SynchronizeClientMessages();
			}
			else
			{
				return Task.CompletedTask;
			}
		}
	}
}
