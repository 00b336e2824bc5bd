/*
 * Keeps the local offline cache of digital-key data in step with the server. It downloads locks,
 * locations, key safes, medicine cabinets, parameter files, Bluetooth tags, lock keys, blacklists,
 * key files and lock access schedules, maps each JSON record to a model object through the server
 * connection's mapper, and hands the results to the model manager for storage. The constructor
 * subscribes to events of the assisted-living sync manager, so a cache sync there fans out into
 * SynchronizeDigitalKeyCache, synced settings and groups are written through, and cache-clear
 * events wipe model data. The per-type download-and-store methods are started together and awaited
 * with Task.WhenAll, so the first failure surfaces only after every started task has finished. The
 * two public sync methods wrap their work in a model transaction that is committed on success and
 * rolled back before the exception is rethrown, while the full cache sync opens no transaction of
 * its own.
 */
using Newtonsoft.Json;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.ResourcePermissions;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.ResourcePermissions;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.DigitalKey.Server.Model;
using DalviDex.AssistedLiving.DigitalKey.Server.Response;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Cache;
using DalviDex.AssistedLiving.Server.Objects;

namespace DalviDex.AssistedLiving.DigitalKey.Model.Cache
{
    /// <summary>
    /// Will handle the synchronization of data stored locally in our Offline cache solution in DigitalKey.Model
    /// Should be used by the logic whenever any Model data might become outdated and we want to update it from server.
    /// Should NOT be used or contain logic regarding status, it stores ONLY raw data from server.
    /// </summary>
    internal class DigitalKeySyncManager : IDigitalKeySyncManager
    {
        /// <summary>
        /// Log source used by most methods here; SyncDisconnectedLocks logs under its own method
        /// name instead.
        /// </summary>
        private const string DEBUG_TAG = "DigitalKeySyncManager";

        /// <summary>
        /// Collaborators handed in by the constructor; being readonly, none of them is replaced for
        /// the lifetime of the manager.
        /// </summary>
        private readonly ModelManager modelManager;
        private readonly ISettingsManager settingsManager;
        private readonly IPermissionManager permissionManager;
        private readonly ServerConnection serverConnection;
        private readonly IConnectionStatusManager connectionStatusManager;
        private readonly IAnalytics analyticsManager;
        private readonly INativeImplementations nativeImplementations;
        /// <summary>
        /// Supplies CurrentOrganizationId and CurrentUserId, which pick the organisation for the
        /// schedule-only sync and the user and organisation for the locksmith permission check in
        /// the full sync.
        /// </summary>
        private readonly IDigitalKeyAuthorization authurization;

        /// <summary>
        /// Raised only at the end of a successful full cache sync, after AccessSanitizeTime has
        /// been updated; a failed sync rethrows before reaching it, and the null-conditional call
        /// makes having no subscribers harmless.
        /// </summary>
        public event AsyncEventHandlerHelper.MultiAsyncEventHandler AccessesRefreashed;
        public bool BackgroundSyncInProgress { get; private set; }
        /// <summary>
        /// Set by the full sync to the nearest lock key expiration time from the model, or to 20
        /// hours from local now when the model reports DateTime.MaxValue; the public setter lets
        /// other code overwrite it between syncs.
        /// </summary>
        public DateTime AccessSanitizeTime { get; set; }

        /// <summary>
        /// The assisted-living sync manager is not stored; it is only used to attach the handlers
        /// below, so this object reacts to its events for as long as the subscriptions exist.
        /// </summary>
        internal DigitalKeySyncManager(
            IAssistedLivingSyncManager assistedLivingSyncManager,
            IDigitalKeyAuthorization userIdentification,
            ModelManager model,
            ISettingsManager settings,
            IPermissionManager permission,
            ServerConnection server,
            IConnectionStatusManager connectionStatus,
            IAnalytics analytics,
            INativeImplementations native
            )
        {
            modelManager = model;
            settingsManager = settings;
            permissionManager = permission;
            serverConnection = server;
            connectionStatusManager = connectionStatus;
            analyticsManager = analytics;
            nativeImplementations = native;
            authurization = userIdentification;

            //Hook up to events
            assistedLivingSyncManager.OnSettingsSynced += AssistedLivingSyncManager_OnSettingsSynced;
            // A cache sync in the assisted-living layer triggers the full digital-key download for
            // the organisations that were synced.
            assistedLivingSyncManager.OnCacheSynchronizing += AssistedLivingSyncManager_OnCacheSynchronizing;
            assistedLivingSyncManager.OnGroupsSynced += AssistedLivingSyncManager_OnGroupsSynced;

            // Both clear events map straight onto model manager calls: a cache clear calls
            // ClearCacheData and a full clear calls ClearAllData.
            assistedLivingSyncManager.OnCacheClear += AssistedLivingSyncManager_OnClearCache;
            assistedLivingSyncManager.OnFullCacheClear += AssistedLivingSyncManager_OnFullCacheClear;

            // The report handler is built on the same model, server connection and
            // connection-status instances as this manager, so both work against the same cache and
            // connection.
            ReportHandler = new DigitalKeyReportHandler(model, server, connectionStatusManager);
        }

        internal IReportHandler ReportHandler { get; }

        /// <summary>
        /// Refreshes only the disconnected locks, their lock keys and their key files, inside one
        /// transaction. Unlike the full sync it checks neither the locksmith permission nor the
        /// connection status, so the caller decides when it applies. It returns true on success and
        /// otherwise throws; it never returns false.
        /// </summary>
        public async Task<bool> SyncDisconnectedLocks()
        {
            Logger.Info(nameof(SyncDisconnectedLocks), $"Starting to Sync Disconnected Locks", nameof(SyncDisconnectedLocks));
            Exception caughtSyncException = null;

            // The transaction is opened before the try block, so a failure to open it propagates
            // directly and no rollback is attempted.
            await modelManager.BeginTransaction();

            try
            {
                //Get all availble Locks
                var locksTask = DownloadAndStoreDisconnectedLocks();
                // Calling each method starts its download at once, so all three run concurrently
                // inside the same open transaction before being awaited together.
                var accessesTask = DownloadAndStoreDisconnectedLockKeys();
                var keysTask = DownloadAndStoreDisconnectedKeyFiles();
                List<Task> taskList = new List<Task>
                {
                    locksTask,
                    accessesTask,
                    keysTask
                };
                // WhenAll waits for every task; if several fail, awaiting it rethrows only the
                // first exception, and the others stay attached to the combined task.
                await Task.WhenAll(taskList);
            }
            catch (Exception f)
            {
                Logger.Error(nameof(SyncDisconnectedLocks), $"Exception while syncing Disconnected Locks; {f}", f, nameof(SyncDisconnectedLocks));
                caughtSyncException = f;
            }

            // The exception is held and rethrown only after the rollback has been awaited, so the
            // caller never gets control back while the transaction is still open.
            if (caughtSyncException != null)
            {
                Logger.Warn(nameof(SyncDisconnectedLocks), "Rollback on transaction and relay exception!");
                await modelManager.RollbackTransaction();
                throw caughtSyncException;
            }
            else
            {
                // Commit is reached only when all three downloads and their stores completed
                // without throwing.
                await modelManager.CommitTransaction();
                Logger.Info(nameof(SyncDisconnectedLocks), "Sync Disconnected Locks Completed");
            }

            return true;
        }

        /// <summary>
        /// Refreshes the lock access schedules of the current organisation alone, inside a
        /// transaction. A missing server connection is not treated as an error: the method commits
        /// the still-empty transaction and returns true, and the previously cached schedules stay
        /// as they were. Any other failure rolls back and is rethrown.
        /// </summary>
        public async Task<bool> SyncLockAccessSchedules()
        {
            Logger.Info(DEBUG_TAG, $"Starting to Sync LockAccessSchedules", nameof(SyncLockAccessSchedules));
            Exception caughtSyncException = null;

            await modelManager.BeginTransaction();

            try
            {
                // The status query sits inside the try block, so if it throws a
                // SharedCoreException with one of the two connection error codes tested below,
                // that exception is handled the same way as a missing connection.
                var state = await connectionStatusManager.GetConnectionStatus<ServerConnection>(true);
                if (state != ServerConnectionState.Fully_connected)
                {
                    // Throwing here sends control to the SharedCoreException handler, which
                    // swallows this code and leaves caughtSyncException null.
                    throw new SharedCoreException(SharedCoreErrorCode.ServerNoConnection);
                }

                // A single-task list; waiting on it with WhenAll behaves like awaiting the one
                // schedule download directly.
                List<Task> taskList = new List<Task>
                {
                    DownloadAndStoreLockAccessSchedules(new List<string> { authurization.CurrentOrganizationId })
                };
                await Task.WhenAll(taskList);
            }
            catch (SharedCoreException exc)
            {
                // Example: offline, so the status is not Fully_connected, ServerNoConnection is
                // thrown and logged here, caughtSyncException stays null, the commit below runs
                // with no changes made, and the method returns true. Other SharedCoreException
                // codes take the else branch and end in a rollback.
                if (exc.GetEnumErrorCode() == SharedCoreErrorCode.ServerNoConnection || exc.GetEnumErrorCode() == SharedCoreErrorCode.ServerFailedToGetConnectionStatus)
                {
                    // This is ok since doing a full sync will also sync lock access schedules
                    Logger.Info(DEBUG_TAG, "No server connection when downloading LockSchedules, this is ok since we fallback on cached schedules");
                }
                else
                {
                    caughtSyncException = exc;
                }
            }
            catch (Exception f)
            {
                // Any non-SharedCoreException failure, such as one raised while mapping or storing
                // schedules, is logged and kept for the rollback-and-rethrow below.
                Logger.Error(DEBUG_TAG, $"Exception while syncing Client Messages; {f}", f, nameof(SyncLockAccessSchedules));
                caughtSyncException = f;
            }

            if (caughtSyncException != null)
            {
                Logger.Warn(DEBUG_TAG, "Rollback on transaction and relay exception!");
                await modelManager.RollbackTransaction();
                throw caughtSyncException;
            }

            // Reached both after a successful download and after a tolerated connection failure;
            // in the latter case nothing was written, so the commit stores nothing new.
            await modelManager.CommitTransaction();
            Logger.Info(DEBUG_TAG, "Sync LockAccessSchedules Completed", nameof(SyncLockAccessSchedules));
            return true;
        }

        /// <summary>
        /// Returns the model manager's task directly, so whoever raises the clear event can await
        /// the clearing itself.
        /// </summary>
        private Task AssistedLivingSyncManager_OnClearCache()
        {
            return modelManager.ClearCacheData();

        }

        /// <summary>
        /// The full-clear event uses ClearAllData rather than ClearCacheData; what each removes is
        /// decided by the model manager.
        /// </summary>
        private Task AssistedLivingSyncManager_OnFullCacheClear()
        {
            return modelManager.ClearAllData();
        }

        /// <summary>
        /// Writes each group's relations one group at a time, awaiting every call, with no
        /// transaction of its own. A null id list leaves that relation type alone, while an empty
        /// list is still passed on to the model manager. Locks use the generic object-relation call
        /// with RenritoObjectType.Lock. A null groups list throws at the log line.
        /// </summary>
        private async Task AssistedLivingSyncManager_OnGroupsSynced(List<JSONGroup> groups)
        {
            Logger.Info(DEBUG_TAG, "Storing " + groups.Count + " groups to DB");

            foreach (var group in groups)
            {
                //Update MedicineCabinet Relation
                if (group.MedicineCabinetIds != null)
                {
                    await modelManager.UpdateMedicineCabinetRelationsToGroup(group.Id, group.MedicineCabinetIds);
                }
                //Update Location Relation
                if (group.LocationIds != null)
                {
                    await modelManager.UpdateLocationRelationsToGroup(group.Id, group.LocationIds);
                }
                //Update KeySafe Relation
                if (group.KeySafeIds != null)
                {
                    await modelManager.UpdateKeySafeRelationsToGroup(group.Id, group.KeySafeIds);
                }
                //Update Lock Relation
                if (group.LockIds != null)
                {
                    await modelManager.UpdateRenritoObjectRelationsToGroup(group.Id, group.LockIds, RenritoObjectType.Lock);
                }
            }
        }

        /// <summary>
        /// Passes only the ObjectId of each synced organisation to the full sync; any exception
        /// from that sync propagates back to the raiser of the event.
        /// </summary>
        private async Task AssistedLivingSyncManager_OnCacheSynchronizing(OrganizationCollection syncedOrganizations)
        {
            await SynchronizeDigitalKeyCache(syncedOrganizations.Select(o => o.ObjectId).ToList());
        }

        /// <summary>
        /// Copies the server settings into core settings one at a time, awaiting each write. If one
        /// update throws, the ones after it are not written, so the settings may end up partly
        /// updated.
        /// </summary>
        private async Task AssistedLivingSyncManager_OnSettingsSynced(JSONSettings eventArgs)
        {


            await settingsManager.UpdateCoreSetting<bool>(
                DigitalKeySettingTypes.DisplayLockBatteryStatus, eventArgs.DisplayLockBatteryStatus);

            await settingsManager.UpdateCoreSetting<bool>(
                DigitalKeySettingTypes.DisplayWarningOfNotConfirmedLockingPopup, eventArgs.DisplayWarningOfNotConfirmedLockingPopup);

            await settingsManager.UpdateCoreSetting<bool>(
                DigitalKeySettingTypes.EnableBatteryDepassivation, eventArgs.EnableBatteryDepassivation);

            // The label list is stored as a JSON string produced by Newtonsoft; a null list is
            // stored as the text null.
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.LighthouseDriveLabels, JsonConvert.SerializeObject(eventArgs.LighthouseDriveLabels));

            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.UrlToLightHouseDrive, eventArgs.UrlToLighthouseDrive);

            // The B3fota settings are filled from the BitByBitFirmwareDistribution fields under
            // different names: chunk size comes from the package size, the fallback seconds from
            // the backoff duration, the subsequent transfer seconds from the sequence transfer
            // duration, and the attempt count from the sequence reconnections.
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.B3fotaEnabled, eventArgs.BitByBitFirmwareDistributionEnabled);
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.B3fotaChunkSizeBytes, eventArgs.BitByBitFirmwareDistributionPackageSizeBytes);

            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.B3fotaInitialArriveTransferSeconds, eventArgs.BitByBitFirmwareDistributionArrivalTransferDuration);
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.B3fotaInitialLeaveTransferSeconds, eventArgs.BitByBitFirmwareDistributionDepartureTransferDuration);
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.B3fotaInitialLockTransferSeconds, eventArgs.BitByBitFirmwareDistributionLockTransferDuration);
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.B3fotaInitialUnlockTransferSeconds, eventArgs.BitByBitFirmwareDistributionUnlockTransferDuration);

            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.B3fotaSubsequentFallbackSeconds, eventArgs.BitByBitFirmwareDistributionBackoffDuration);
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.B3fotaSubsequentTransferSeconds, eventArgs.BitByBitFirmwareDistributionSequenceTransferDuration);
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.B3fotaNbrOfSubSeqConnectionAttempts, eventArgs.BitByBitFirmwareDistributionSequenceReconnections);

            // The three critical-battery values are stored separately: the flag, the delay and the
            // warning delay each go to their own setting.
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.CriticalBatteryDenyLockCommunication, eventArgs.CriticalBatteryDenyLockCommunication);

            await settingsManager.UpdateCoreSetting(
               DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay, eventArgs.CriticalBatteryDenyLockCommunicationDelay);

            await settingsManager.UpdateCoreSetting(
              DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationWarningDelay, eventArgs.CriticalBatteryDenyLockCommunicationWarningDelay);

            // The Classic and Low Energy discovery durations are stored as two separate settings.
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.BluetoothClassicDiscoveryDuration, eventArgs.BluetoothClassicDiscoveryDuration);
            
            await settingsManager.UpdateCoreSetting(
                DigitalKeySettingTypes.BluetoothLowEnergyDiscoveryDuration, eventArgs.BluetoothLowEnergyDiscoveryDuration);
    }

        /// <summary>
        /// Runs the ten organisation-scoped downloads concurrently and waits for all of them. After
        /// that, and only for a user with the locksmith permission, it runs the three disconnected
        /// downloads. On success it stamps the sync time, recomputes AccessSanitizeTime and raises
        /// AccessesRefreashed. There is no transaction here, so each download's stores stand on
        /// their own. On failure it reloads the cached sync-time setting and rethrows. It returns
        /// true or throws.
        /// </summary>
        private async Task<bool> SynchronizeDigitalKeyCache(List<string> organizationIDs)
        {
            Logger.Info(DEBUG_TAG, "Starting to Sync All");

            //Update data
            try
            {
                Logger.Debug(DEBUG_TAG, "Starting cache update");

                var locationsTask = DownloadAndStoreLocations(organizationIDs);
                var locksTask = DownloadAndStoreLocks(organizationIDs);
                var keySafesTask = DownloadAndStoreKeySafes(organizationIDs);
                var medicineCabinetTask = DownloadAndStoreMedicineCabinets(organizationIDs);
                // The parameter download is the only one in this batch that takes no organisation
                // list.
                var parametersTask = DownloadAndStoreParameters();
                var bluetoothTagsTask = DownloadAndStoreBluetoothTags(organizationIDs);

                var accessesTask = DownloadAndStoreLockKeys(organizationIDs);
                var blacklistTask = DownloadAndStoreBlackLists(organizationIDs);
                var keysTask = DownloadAndStoreKeyFiles(organizationIDs);
                var lockScheduleTask = DownloadAndStoreLockAccessSchedules(organizationIDs);

                List<Task> taskList = new List<Task>
                {
                   locationsTask,
                   locksTask,
                   keySafesTask,
                   medicineCabinetTask,
                   parametersTask,
                   bluetoothTagsTask,
                   accessesTask,
                   blacklistTask,
                   keysTask,
                   lockScheduleTask
                };
                // If one download fails, the rest still run to completion and whatever they
                // already stored is kept, because nothing in this method undoes it; the exception
                // is then handled by the catch below.
                await Task.WhenAll(taskList);

                // The permission is checked for the current user in the current organisation, not
                // for each synced organisation. The disconnected batch starts only after the first
                // batch has finished, not alongside it.
                if (await permissionManager.HasPermission(DigitalKeyPermissionType.Locksmith, authurization.CurrentUserId, authurization.CurrentOrganizationId))
                {
                    //Get all availble Disconnected locks
                    var disconnectedLocksTask = DownloadAndStoreDisconnectedLocks();
                    var disconnectedLockKeysTask = DownloadAndStoreDisconnectedLockKeys();
                    var disconnectedKeysTask = DownloadAndStoreDisconnectedKeyFiles();
                    List<Task> taskListLocksmith = new List<Task>
                    {
                        disconnectedLocksTask,
                        disconnectedLockKeysTask,
                        disconnectedKeysTask
                    };
                    await Task.WhenAll(taskListLocksmith);
                }

                // Update saved sync time since we have synced fully
                await settingsManager.UpdateCoreSetting(DigitalKeySettingTypes.AccessesSyncedTime, TimeManager.GetTimeUTC());

                //Update AccessSanitizeTime
                AccessSanitizeTime = await modelManager.GetClosestLockKeyExpirationDateTime();

                //If the returned AccessSanitizeTime isnt valid, set the AccessSanitizeTime to 20 hours from now
                if (AccessSanitizeTime == DateTime.MaxValue)
                {
                    // Example: if the sync finishes at 08:00 local time and the model returns
                    // DateTime.MaxValue, the next sanitize time becomes 04:00 the following day.
                    // The stored sync time above is in UTC, whereas this fallback uses local time.
                    AccessSanitizeTime = TimeManager.GetTimeLocal().AddHours(20);
                }
                Logger.Debug(DEBUG_TAG, "Next sanitize update at: " + AccessSanitizeTime.ToString());
            }
            catch (Exception f)
            {
                // Reached for a failure in any download, in the permission check, or in the steps
                // that follow. The sync-time setting is reloaded before rethrowing, because the
                // new time may already have been written before the failure occurred.
                Logger.Error(DEBUG_TAG, $"Exception while syncing BasicData; {f}", f, nameof(SynchronizeDigitalKeyCache));
                //Reload last saved sync time
                await settingsManager.ReloadCachedCoreSetting(DigitalKeySettingTypes.AccessesSyncedTime);
                // A bare throw keeps the original stack trace. The refresh event below is skipped,
                // and the caller sees the failure.
                throw;
            }

            // Subscribers are notified only after the new data, the sync time and
            // AccessSanitizeTime are all in place.
            AccessesRefreashed?.Invoke();

            Logger.Info(DEBUG_TAG, "Sync all Completed");
            return true;
        }

        /// <summary>
        /// Maps every returned location and stores them in one call. Unlike the medicine cabinet,
        /// Bluetooth tag, key file and schedule downloads, this one does not check the response for
        /// null before reading Locations.
        /// </summary>
        private async Task DownloadAndStoreLocations(List<string> organizationIDs)
        {
            Logger.Info(DEBUG_TAG, "Downloading Location");
            LocationsResponse locationsResponse = await serverConnection.GetLocations(organizationIDs);
            Logger.Info(DEBUG_TAG, "Location downloaded");

            //Store Locations in DB
            Logger.Info(DEBUG_TAG, "Storing " + locationsResponse.Locations.Count + " locations to DB");
            List<Location> locationCollection = new List<Location>();
            foreach (JSONLocation jsonLocation in locationsResponse.Locations)
            {
                locationCollection.Add(serverConnection.Mapper.MapToModel<JSONLocation, Location>(jsonLocation, null));
            }

            //Store Locations in DB
            await modelManager.StoreLocations(locationCollection);

            Logger.Info(DEBUG_TAG, "Storing locations completed");
        }

        /// <summary>
        /// Maps each lock, computes its discharged-battery status from the current settings,
        /// resolves its wake-up mode, and marks it as connected. It then collects holder and client
        /// relations according to the lock category, and finally stores the locks and all relation
        /// lists in sequence.
        /// </summary>
        private async Task DownloadAndStoreLocks(List<string> organizationIDs)
        {
            Logger.Info(DEBUG_TAG, "Downloading Locks");
            JsonLocksResponse locksResponse = await serverConnection.GetLocks(organizationIDs);
            Logger.Info(DEBUG_TAG, "Locks downloaded");

            Logger.Info(DEBUG_TAG, "Processing " + locksResponse.Locks.Count + " locks for DB storage");
            //Store Locks in DB
            LockCollection locks = new LockCollection();
            List<RenritoObjectRenritoObjectHolderMapping> renritoObjectToRenritoObjectHolderMappings = new List<RenritoObjectRenritoObjectHolderMapping>();
            List<ClientKeySafeMapping> clientKeySafeMappings = new List<ClientKeySafeMapping>();
            List<ClientLocationMapping> clientLocationMappings = new List<ClientLocationMapping>();
            List<ClientMedicineCabinetMapping> clientMedicineCabinetMappings = new List<ClientMedicineCabinetMapping>();

            foreach (var jsonlock in locksResponse.Locks)
            {
                Lock lockRow = serverConnection.Mapper.MapToModel<JsonLock, Lock>(jsonlock, null);
                Helpers.LockHelpers.CalculateBatteryStatusDischarged(lockRow, settingsManager);
                lockRow.WakeUp = JsonLock.LockWakeUpResolver(jsonlock, nativeImplementations);
                // Locks from this endpoint are always flagged as connected; the disconnected
                // download sets the same flag to true.
                lockRow.Disconnected = false;
                locks.Add(lockRow);
                // A client lock gets one holder mapping per client id, with the client as holder.
                // A client lock with no client ids gets no mapping, and since the other branches
                // test other categories, it matches none of them.
                if (lockRow.Category == LockCategoryType.ClientLock && jsonlock.ClientIds.Count > 0)
                {
                    foreach (var clientId in jsonlock.ClientIds)
                    {
                        renritoObjectToRenritoObjectHolderMappings.Add(new RenritoObjectRenritoObjectHolderMapping
                        {
                            RenritoObjectId = lockRow.ObjectId,
                            RenritoObjectType = RenritoObjectType.Lock,
                            RenritoObjectHolderId = clientId,
                            RenritoObjectHolderType = RenritoObjectHolderType.Client
                        });
                    }
                }
                else if (lockRow.Category == LockCategoryType.KeySafeLock && jsonlock.KeySafeId != null)
                {
                    // A key-safe lock gets a single holder mapping to its key safe, plus one
                    // client-to-key-safe pair per client id. These pairs are not deduplicated, so
                    // two locks in the same key safe shared by one client produce the same pair
                    // twice.
                    renritoObjectToRenritoObjectHolderMappings.Add(new RenritoObjectRenritoObjectHolderMapping
                    {
                        RenritoObjectId = lockRow.ObjectId,
                        RenritoObjectType = RenritoObjectType.Lock,
                        RenritoObjectHolderId = jsonlock.KeySafeId,
                        RenritoObjectHolderType = RenritoObjectHolderType.KeySafe
                    });

                    foreach (var clientId in jsonlock.ClientIds)
                    {
                        clientKeySafeMappings.Add(new ClientKeySafeMapping()
                        {
                            ClientId = clientId,
                            KeySafeId = jsonlock.KeySafeId
                        });
                    }
                }
                else if (lockRow.Category == LockCategoryType.MedicineCabinetLock && jsonlock.MedicineCabinetId != null)
                {
                    // A medicine-cabinet lock is handled like a key-safe lock: one holder mapping
                    // to the cabinet and one non-deduplicated client pair per client id.
                    renritoObjectToRenritoObjectHolderMappings.Add(new RenritoObjectRenritoObjectHolderMapping
                    {
                        RenritoObjectId = lockRow.ObjectId,
                        RenritoObjectType = RenritoObjectType.Lock,
                        RenritoObjectHolderId = jsonlock.MedicineCabinetId,
                        RenritoObjectHolderType = RenritoObjectHolderType.MedicineCabinet
                    });

                    foreach (var clientId in jsonlock.ClientIds)
                    {
                        clientMedicineCabinetMappings.Add(new ClientMedicineCabinetMapping()
                        {
                            ClientId = clientId,
                            MedicineCabinetId = jsonlock.MedicineCabinetId
                        });
                    }
                }
                else if (lockRow.Category == LockCategoryType.LocationLock && jsonlock.LocationId != null)
                {
                    // A location lock gets a holder mapping to its location. Client pairs for
                    // locations are collected only once, as checked below.
                    renritoObjectToRenritoObjectHolderMappings.Add(new RenritoObjectRenritoObjectHolderMapping
                    {
                        RenritoObjectId = lockRow.ObjectId,
                        RenritoObjectType = RenritoObjectType.Lock,
                        RenritoObjectHolderId = jsonlock.LocationId,
                        RenritoObjectHolderType = RenritoObjectHolderType.Location
                    });

                    foreach (var clientId in jsonlock.ClientIds)
                    {
                        // Example: locks A and B both sit at location L and both list client C.
                        // Lock A adds the pair (C, L), and lock B finds it already present, so the
                        // list holds a single pair. The check is a linear scan over the pairs
                        // gathered so far.
                        if (!clientLocationMappings.Any(x => x.ClientId == clientId && x.LocationId == jsonlock.LocationId))
                        {
                            clientLocationMappings.Add(new ClientLocationMapping()
                            {
                                ClientId = clientId,
                                LocationId = jsonlock.LocationId
                            });
                        }
                    }
                }
            }

            Logger.Info(DEBUG_TAG, "Storing locks completed to DB...");
            //Store Locks in DB
            await modelManager.StoreLocks(locks);
            // Store ObjectHolderRelations to Locks in DB
            await modelManager.StoreRenritoObjectHolderRelationsToRenritoObjects(renritoObjectToRenritoObjectHolderMappings);
            // Client relations are stored after the locks and their holder relations, each awaited
            // in turn rather than concurrently.
            await modelManager.StoreClientRelationsToKeySafe(clientKeySafeMappings);
            await modelManager.StoreClientRelationsToLocation(clientLocationMappings);
            await modelManager.StoreClientRelationsToMedicineCabinet(clientMedicineCabinetMappings);

            Logger.Info(DEBUG_TAG, "Storing locks completed");
        }

        /// <summary>
        /// Maps and stores every returned key safe in one call. Like the location download, it
        /// reads KeySafes without a null check on the response.
        /// </summary>
        private async Task DownloadAndStoreKeySafes(List<string> organizationIDs)
        {
            Logger.Info(DEBUG_TAG, "Downloading KeySafes");
            JSONKeysafesResponse keySafeResponse = await serverConnection.GetKeySafes(organizationIDs);
            Logger.Info(DEBUG_TAG, "KeySafes downloaded");

            Logger.Info(DEBUG_TAG, "Storing " + keySafeResponse.KeySafes.Count + " KeySafes to DB");
            List<KeySafe> keySafes = new List<KeySafe>();
            foreach (JSONKeySafe jsonKeySafe in keySafeResponse.KeySafes)
            {
                keySafes.Add(serverConnection.Mapper.MapToModel<JSONKeySafe, KeySafe>(jsonKeySafe, null));
            }
            await modelManager.StoreKeySafes(keySafes);
            Logger.Info(DEBUG_TAG, "Storing KeySafes to completed");
        }

        /// <summary>
        /// A null response is skipped entirely, so the medicine cabinets already cached are left
        /// untouched.
        /// </summary>
        private async Task DownloadAndStoreMedicineCabinets(List<string> organizationIDs)
        {
            Logger.Info(DEBUG_TAG, "Downloading MedicineCabinets");
            JSONMedicineCabinetsResponse medicineCabinetResponse = await serverConnection.GetMedicineCabinets(organizationIDs);
            Logger.Info(DEBUG_TAG, "MedicineCabinets downloaded");

            if (medicineCabinetResponse != null)
            {
                Logger.Info(DEBUG_TAG, "Storing " + medicineCabinetResponse.MedicineCabinets.Count + " MedicineCabinets to DB");
                List<MedicineCabinet> medicineCabinets = new List<MedicineCabinet>();
                foreach (JSONMedicineCabinet jsonMedicineCabinet in medicineCabinetResponse.MedicineCabinets)
                {
                    medicineCabinets.Add(serverConnection.Mapper.MapToModel<JSONMedicineCabinet, MedicineCabinet>(jsonMedicineCabinet, null));
                }
                await modelManager.StoreMedicineCabinets(medicineCabinets);
                Logger.Info(DEBUG_TAG, "Storing MedicineCabinets completed");
            }
        }

        /// <summary>
        /// Fetches the parameter files, which are not tied to any organisation. Each of the two
        /// files is parsed under a fixed object id and stored on its own, and a file missing from
        /// the response is skipped while the other is still stored.
        /// </summary>
        private async Task DownloadAndStoreParameters()
        {
            Logger.Info(DEBUG_TAG, "Downloading Parameters");
            JsonParameterFileResponse parametersResponse = await serverConnection.GetParameters();
            Logger.Info(DEBUG_TAG, "Parameters downloaded");

            Logger.Info(DEBUG_TAG, "Storing parameters to DB");
            //Store Parameters
            if (parametersResponse != null && parametersResponse.Harald != null)
            {
                var parsedHarald = ParseParameterFile("harald", parametersResponse.Harald);
                await modelManager.StoreParameterFile(parsedHarald);
            }

            if (parametersResponse != null && parametersResponse.Tyra != null)
            {
                var parsedTyra = ParseParameterFile("tyra", parametersResponse.Tyra);
                await modelManager.StoreParameterFile(parsedTyra);
            }

            Logger.Info(DEBUG_TAG, "Storing parameters completed");
        }

        /// <summary>
        /// A null response is skipped, which leaves the cached Bluetooth tags as they were.
        /// </summary>
        private async Task DownloadAndStoreBluetoothTags(List<string> organizationIDs)
        {
            Logger.Info(DEBUG_TAG, "Downloading BluetoothTags");
            JSONBluetoothTagsResponse bluetoothTagsResponse = await serverConnection.GetBluetoothTags(organizationIDs);
            Logger.Info(DEBUG_TAG, "BluetoothTags downloaded");

            if (bluetoothTagsResponse != null)
            {
                Logger.Info(DEBUG_TAG, "Storing " + bluetoothTagsResponse.BluetoothTags.Count + " BluetoothTags to DB");
                BluetoothTagCollection bluetoothTags = new BluetoothTagCollection();
                foreach (JSONBluetoothTag jsonBluetoothTag in bluetoothTagsResponse.BluetoothTags)
                {
                    bluetoothTags.Add(serverConnection.Mapper.MapToModel<JSONBluetoothTag, BluetoothTag>(jsonBluetoothTag, null));
                }
                await modelManager.StoreBluetoothTags(bluetoothTags);
                Logger.Info(DEBUG_TAG, "Storing BluetoothTags completed");
            }
        }

        /// <summary>
        /// Keeps only lock keys that have not yet expired. Each kept key is mapped with its Id
        /// forced to its LockId, and every access item it carries is tied to it through LockKeyId.
        /// Keys and items are then stored in two separate calls.
        /// </summary>
        private async Task DownloadAndStoreLockKeys(List<string> organizationIDs)
        {
            Logger.Info(DEBUG_TAG, "Downloading LockKeys");
            LockKeysResponse accessesResponse = await serverConnection.GetLockKeys(organizationIDs, true);
            Logger.Info(DEBUG_TAG, "LockKeys downloaded");

            //Store Accessitems in DB
            Logger.Info(DEBUG_TAG, "Processing " + accessesResponse.LockKeys.Count + " lockKeys to DB");
            List<LockKey> lockKeyCollection = new List<LockKey>();
            List<AccessItem> accessItems = new List<AccessItem>();
            foreach (JSONLockKey jsonLockKey in accessesResponse.LockKeys)
            {
                //Skip expired Accesses
                if (DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(jsonLockKey.AccessesExpiresAt) < TimeManager.GetTimeUTC())
                {
                    continue;
                }

                // Setting Id from LockId before mapping gives the stored lock key the same
                // identity as its lock, so each lock maps to a single key entry.
                jsonLockKey.Id = jsonLockKey.LockId;
                LockKey lockKey = serverConnection.Mapper.MapToModel<JSONLockKey, LockKey>(jsonLockKey, null);
                lockKeyCollection.Add(lockKey);
                // The creation and expiry times are masked before they are written to the
                // developer log.
                Logger.Developer("CacheManager", $"LockId = {lockKey.LockId} CreatedAt: { lockKey.AccessesCreatedAt.ToString().MaskWithStars() } ExpiresAt: { lockKey.AccessesExpiresAt.ToString().MaskWithStars() }");

                foreach (JSONAccessItem jsonAccessItem in jsonLockKey.Accesses)
                {
                    AccessItem accessItem = serverConnection.Mapper.MapToModel<JSONAccessItem, AccessItem>(jsonAccessItem, null);
                    accessItem.LockKeyId = lockKey.LockId;
                    accessItems.Add(accessItem);
                }
            }

            Logger.Info(DEBUG_TAG, $"Storing {lockKeyCollection.Count} lockKeys and {accessItems.Count} accessItems to DB...");
            //Store Locks in DB
            await modelManager.StoreLockKeys(lockKeyCollection);
            await modelManager.StoreAccessItems(accessItems);
            Logger.Info(DEBUG_TAG, "Storing lockKeys completed");
        }

        /// <summary>
        /// Maps and stores every returned blacklist entry. The response is read without a null
        /// check.
        /// </summary>
        private async Task DownloadAndStoreBlackLists(List<string> organizationIDs)
        {
            Logger.Info(DEBUG_TAG, "Downloading Blacklists");
            JSONBlacklistResponse blacklistResponse = await serverConnection.GetBlacklists(organizationIDs);
            Logger.Info(DEBUG_TAG, "Blacklists downloaded");

            //Store Blacklists in DB
            Logger.Info(DEBUG_TAG, "Storing " + blacklistResponse.Blacklists.Count + " blacklists to DB");
            List<LockBlacklist> blacklistCollection = new List<LockBlacklist>();
            foreach (JSONBlacklistItem jsonBlacklistItem in blacklistResponse.Blacklists)
            {
                blacklistCollection.Add(serverConnection.Mapper.MapToModel<JSONBlacklistItem, LockBlacklist>(jsonBlacklistItem, null));
            }

            //Store Blacklists in DB
            await modelManager.StoreLockBlacklists(blacklistCollection);

            Logger.Info(DEBUG_TAG, "Storing blacklists completed");
        }

        /// <summary>
        /// Each returned pair may hold a key file, an offline passthru, or both, and each half is
        /// mapped independently when it is present. A null response is logged, and nothing is
        /// stored.
        /// </summary>
        private async Task DownloadAndStoreKeyFiles(List<string> organizationIDs)
        {
            Logger.Info(DEBUG_TAG, "Downloading KeyFiles");
            JSONGetKeyFilesResponse keyFilesResponse = await serverConnection.GetKeyFiles(organizationIDs);
            Logger.Info(DEBUG_TAG, "KeyFiles downloaded");

            if (keyFilesResponse != null)
            {
                Logger.Info(DEBUG_TAG, "Storing " + keyFilesResponse.Locks.Count + " Keyfiles and Offline Passthrus to DB");
                List<KeyFile> keyFiles = new List<KeyFile>();
                List<OfflinePassthru> offlinePassthrus = new List<OfflinePassthru>();
                foreach (JSONKeyFileOfflinePassthruPair jsonKeyFileOfflinePassthruPair in keyFilesResponse.Locks)
                {
                    if (jsonKeyFileOfflinePassthruPair.KeyFile != null)
                    {
                        KeyFile keyFile = serverConnection.Mapper.MapToModel<JSONKeyFile, KeyFile>(jsonKeyFileOfflinePassthruPair.KeyFile, null);
                        // The pair's Id becomes both the ObjectId and the LockId, so key files and
                        // passthrus are each keyed by the lock they belong to.
                        keyFile.ObjectId = jsonKeyFileOfflinePassthruPair.Id;
                        keyFile.LockId = jsonKeyFileOfflinePassthruPair.Id;
                        keyFiles.Add(keyFile);
                    }

                    if (jsonKeyFileOfflinePassthruPair.Passthru != null)
                    {
                        OfflinePassthru offlinePassthru = serverConnection.Mapper.MapToModel<JSONOfflinePassthru, OfflinePassthru>(jsonKeyFileOfflinePassthruPair.Passthru, null);
                        offlinePassthru.ObjectId = jsonKeyFileOfflinePassthruPair.Id;
                        offlinePassthru.LockId = jsonKeyFileOfflinePassthruPair.Id;
                        offlinePassthrus.Add(offlinePassthru);
                    }
                }
                await modelManager.StoreKeyFiles(keyFiles);
                await modelManager.StoreOfflinePassthrus(offlinePassthrus);
                Logger.Info(DEBUG_TAG, "Storing Keyfiles and Offline Passthrus completed");
            }
            else
            {
                Logger.Info(DEBUG_TAG, "No Keyfiles and Offline Passthrus return from server");
            }
        }

        /// <summary>
        /// Follows the same mapping as the connected lock download, but flags every lock as
        /// disconnected and records no holder or client relations. It is not scoped to any
        /// organisation.
        /// </summary>
        private async Task DownloadAndStoreDisconnectedLocks()
        {
            Logger.Info(DEBUG_TAG, "Downloading Disconnected Locks");
            JsonLocksResponse locksResponse = await serverConnection.GetLocksDisconnected();
            Logger.Info(DEBUG_TAG, "Disconnected Locks downloaded");

            Logger.Info(DEBUG_TAG, "Processing " + locksResponse.Locks.Count + " Disconnected locks for DB storage");
            //Store Locks in DB
            LockCollection locks = new LockCollection();
            foreach (var jsonlock in locksResponse.Locks)
            {
                Lock lockRow = serverConnection.Mapper.MapToModel<JsonLock, Lock>(jsonlock, null);
                Helpers.LockHelpers.CalculateBatteryStatusDischarged(lockRow, settingsManager);
                lockRow.WakeUp = JsonLock.LockWakeUpResolver(jsonlock, nativeImplementations);
                lockRow.Disconnected = true;
                locks.Add(lockRow);
            }

            Logger.Info(DEBUG_TAG, "Storing Disconnected locks completed to DB...");
            //Store Locks in DB
            await modelManager.StoreLocks(locks);
            Logger.Info(DEBUG_TAG, "Storing Disconnected locks completed");
        }

        /// <summary>
        /// Does the same as the lock key download, including skipping expired keys and tying each
        /// access item to its key, but reads from the disconnected endpoint with no organisation
        /// list.
        /// </summary>
        private async Task DownloadAndStoreDisconnectedLockKeys()
        {
            Logger.Info(DEBUG_TAG, "Downloading Disconnected LockKeys");
            LockKeysResponse accessesResponse = await serverConnection.GetLockKeysDisconnected();
            Logger.Info(DEBUG_TAG, "Disconnected LockKeys downloaded");

            //Store Accessitems in DB
            Logger.Info(DEBUG_TAG, "Processing " + accessesResponse.LockKeys.Count + " Disconnected lockKeys to DB");
            List<LockKey> lockKeyCollection = new List<LockKey>();
            List<AccessItem> accessItems = new List<AccessItem>();
            foreach (JSONLockKey jsonLockKey in accessesResponse.LockKeys)
            {
                //Skip expired Accesses
                if (DateTimeHandler.GetUTCDateTimeFromISO8601UTCString(jsonLockKey.AccessesExpiresAt) < TimeManager.GetTimeUTC())
                {
                    continue;
                }

                jsonLockKey.Id = jsonLockKey.LockId;
                LockKey lockKey = serverConnection.Mapper.MapToModel<JSONLockKey, LockKey>(jsonLockKey, null);
                lockKeyCollection.Add(lockKey);
                Logger.Developer("CacheManager", $"LockId = {lockKey.LockId} CreatedAt: { lockKey.AccessesCreatedAt.ToString().MaskWithStars() } ExpiresAt: { lockKey.AccessesExpiresAt.ToString().MaskWithStars() }");

                foreach (JSONAccessItem jsonAccessItem in jsonLockKey.Accesses)
                {
                    AccessItem accessItem = serverConnection.Mapper.MapToModel<JSONAccessItem, AccessItem>(jsonAccessItem, null);
                    accessItem.LockKeyId = lockKey.LockId;
                    accessItems.Add(accessItem);
                }
            }

            Logger.Info(DEBUG_TAG, $"Storing Disconnected {lockKeyCollection.Count} lockKeys and {accessItems.Count} accessItems to DB...");
            //Store Locks in DB
            await modelManager.StoreLockKeys(lockKeyCollection);
            await modelManager.StoreAccessItems(accessItems);
            Logger.Info(DEBUG_TAG, "Storing lockKeys completed");
        }

        /// <summary>
        /// Does the same as the key file download, but reads from the disconnected endpoint; each
        /// lock's key file and passthru are stored under the pair's Id.
        /// </summary>
        private async Task DownloadAndStoreDisconnectedKeyFiles()
        {
            Logger.Info(DEBUG_TAG, "Downloading disconnected KeyFiles");
            JSONGetKeyFilesResponse keyFilesResponse = await serverConnection.GetKeyFilesDisconnected();
            Logger.Info(DEBUG_TAG, "Disconnected KeyFiles downloaded");

            if (keyFilesResponse != null)
            {
                Logger.Info(DEBUG_TAG, "Storing " + keyFilesResponse.Locks.Count + " disconnected Keyfiles and Offline Passthrus to DB");
                List<KeyFile> keyFiles = new List<KeyFile>();
                List<OfflinePassthru> offlinePassthrus = new List<OfflinePassthru>();
                foreach (JSONKeyFileOfflinePassthruPair jsonKeyFileOfflinePassthruPair in keyFilesResponse.Locks)
                {
                    if (jsonKeyFileOfflinePassthruPair.KeyFile != null)
                    {
                        KeyFile keyFile = serverConnection.Mapper.MapToModel<JSONKeyFile, KeyFile>(jsonKeyFileOfflinePassthruPair.KeyFile, null);
                        keyFile.ObjectId = jsonKeyFileOfflinePassthruPair.Id;
                        keyFile.LockId = jsonKeyFileOfflinePassthruPair.Id;
                        keyFiles.Add(keyFile);
                    }

                    if (jsonKeyFileOfflinePassthruPair.Passthru != null)
                    {
                        OfflinePassthru offlinePassthru = serverConnection.Mapper.MapToModel<JSONOfflinePassthru, OfflinePassthru>(jsonKeyFileOfflinePassthruPair.Passthru, null);
                        offlinePassthru.ObjectId = jsonKeyFileOfflinePassthruPair.Id;
                        offlinePassthru.LockId = jsonKeyFileOfflinePassthruPair.Id;
                        offlinePassthrus.Add(offlinePassthru);
                    }
                }
                await modelManager.StoreKeyFiles(keyFiles);
                await modelManager.StoreOfflinePassthrus(offlinePassthrus);
                Logger.Info(DEBUG_TAG, "Storing disconnected Keyfiles and Offline Passthrus completed");
            }
            else
            {
                Logger.Info(DEBUG_TAG, "No disconnected Keyfiles and Offline Passthrus return from server");
            }
        }
        /// <summary>
        /// A null response returns before anything is removed, so the schedules stored earlier stay
        /// in use. Otherwise each schedule is mapped and given a fresh Items collection, whose
        /// items are linked back through ScheduleId. The stored schedules of these organisations
        /// are then removed and replaced.
        /// </summary>
        private async Task DownloadAndStoreLockAccessSchedules(List<string> organisations)
        {
            Logger.Info(DEBUG_TAG, $"Downloading LockAccessSchedules for {organisations.Count} organizations");
            JsonLockAccessSchedulesResponse lockAccessSchedulesResponse = await serverConnection.GetLockAccessSchedules(organisations);
            Logger.Info(DEBUG_TAG, "LockAccessSchedules downloaded");

            if (lockAccessSchedulesResponse == null)
            {
                // Some backend hasn't been updated. Skipping, using the previously stored LockAccessSchedules.
                Logger.Info(DEBUG_TAG, "LockAccessSchedules not returned by server, probably missing support for LockAccessSchedules.");
                return;
            }

            //Store LockAccessSchedules in DB
            Logger.Info(DEBUG_TAG, "Processing " + lockAccessSchedulesResponse.Schedules.Count + " Schedules to DB");
            LockAccessScheduleCollection lockAccessSchedules = new LockAccessScheduleCollection();
            foreach (JsonLockAccessSchedule jsonLockSchedule in lockAccessSchedulesResponse.Schedules)
            {

                LockAccessSchedule schedule = serverConnection.Mapper.MapToModel<JsonLockAccessSchedule, LockAccessSchedule>(jsonLockSchedule, null);
                // The mapped Items are replaced with a new collection, so a schedule holds only
                // the items built in the loop below. Each JSON schedule is expected to carry a
                // non-null Items list.
                schedule.Items = new LockAccessScheduleItemCollection();
                foreach (JsonLockAccessScheduleItem jsonScheduleItems in jsonLockSchedule.Items)
                {
                    LockAccessScheduleItem scheduleItem = serverConnection.Mapper.MapToModel<JsonLockAccessScheduleItem, LockAccessScheduleItem>(jsonScheduleItems, null);
                    // Each item takes the ObjectId of the schedule it was mapped with, which is
                    // what links the two once they are stored.
                    scheduleItem.ScheduleId = schedule.ObjectId;
                    schedule.Items.Add(scheduleItem);
                }
                lockAccessSchedules.Add(schedule);
            }

            // Only the downloaded organisations' schedules are replaced, so SyncLockAccessSchedules,
            // which downloads only the current organisation, keeps the schedules of the others.
            // Inside a transaction, a failure in the store step restores the old schedules on
            // rollback.
            await modelManager.RemoveLockAccessSchedules(organisations);

            Logger.Info(DEBUG_TAG, $"Storing {lockAccessSchedules.Count} LockAccessSchedules to DB...");
            //Store LockAccessSchedules in DB
            await modelManager.StoreLockAccessSchedules(lockAccessSchedules);
            Logger.Info(DEBUG_TAG, "Storing LockAccessSchedules completed");
        }


        /// <summary>
        /// Builds a parameter file whose ObjectId is the given name. It then maps each JSON
        /// parameter and stamps that name into the parameter's FileName, which ties every parameter
        /// to its file. The JSON file is expected to have a non-null Parameters list.
        /// </summary>
        private ParameterFile ParseParameterFile(string name, JSONParameterFile jsonFile)
        {
            var file = new ParameterFile()
            {
                ObjectId = name,
                Name = jsonFile.Name,
                Version = jsonFile.Version
            };

            foreach (var jsonParam in jsonFile.Parameters)
            {
                var parsedParam = serverConnection.Mapper.MapToModel<JSONLockParameter, LockParameter>(jsonParam, null);
                parsedParam.FileName = file.ObjectId;
                file.Parameters.Add(parsedParam);
            }

            return file;
        }
    }
}
