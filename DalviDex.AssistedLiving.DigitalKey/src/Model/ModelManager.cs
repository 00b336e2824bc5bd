/*
 * Acts as the app's data-access layer over a SQLite storage wrapper. Most methods forward one call
 * to `Storage`. Others compose several storage calls into one operation. Removing a lock also
 * removes its lock keys, and removing a lock key also removes that key's access items. Battery
 * updates decide the stored status, save the lock and raise `LockBatteryStatusChanged`. Reports
 * are routed to per-type tables by their runtime type, and group mappings are updated by diffing
 * stored ids against the requested ids. Relation lookups turn mapping rows into entities and skip
 * any entity the storage no longer returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalviDex.AssistedLiving.DigitalKey.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Model.Views;
using DalviDex.AssistedLiving.DigitalKey.Storage;
using DalviDex.AssistedLiving.Model;
using SharedCore.Storage.BaseSQLite;
using System.Threading.Tasks;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using SharedCore.Logging;
using SharedCore.Time;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Authorization;
using Xamarin.Essentials;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class ModelManager : DalviDex.AssistedLiving.Model.ModelManager
    {
        #region Constructor
        /// <summary>
        /// Tag passed to every `Logger` call in this class, so its log lines can be filtered
        /// together.
        /// </summary>
        const string DEBUG_TAG = "ModelManager";

		/// <summary>
		/// Storage wrapper that every database call in this class goes through. It is set once in
		/// the constructor and not replaced afterwards.
		/// </summary>
		SQLiteStorage Storage { get; set; }

		/// <summary>
		/// Passes both dependencies to the base manager. It also builds `Storage` from the same
		/// `baseSQLiteStorage` instance, so the base class and this class work on one underlying
		/// storage object.
		/// </summary>
		public ModelManager(IBaseSQLiteStorage baseSQLiteStorage, ISettingsManager settings) : base(baseSQLiteStorage, settings)
		{
            Storage = new SQLiteStorage(baseSQLiteStorage);
		}

        #endregion

        #region Storage

        /// <summary>
        /// Returns the storage's own initialization task unchanged, so the caller receives the same
        /// boolean the storage reports.
        /// </summary>
        internal Task<bool> Initialize()
        {
            return Storage.Initialize();
        }

        /// <summary>
        /// Wipes the whole database through `Storage`. Only when that succeeds is
        /// `AccessesSyncedTime` reset to `DateTime.MinValue` (as UTC), so the stored sync time does
        /// not describe data that is gone. A failed clear leaves the setting untouched and returns
        /// false.
        /// </summary>
        internal async Task<bool> ClearAllData()
        {
            var clearedDatabase = await Storage.ClearDatabase();
            if (clearedDatabase)
            {
                await settingsManager.UpdateCoreSetting<System.DateTime>(DigitalKeySettingTypes.AccessesSyncedTime, DateTime.MinValue.ToUniversalTime());
            }
            return clearedDatabase;
        }

        /// <summary>
        /// Same pattern as `ClearAllData`, but uses the storage's cache-only clear; the sync-time
        /// reset again happens only after a successful clear.
        /// </summary>
        internal async Task<bool> ClearCacheData()
        {
            var clearedDatabase = await Storage.ClearCacheData();
            if (clearedDatabase)
            {
                await settingsManager.UpdateCoreSetting<System.DateTime>(DigitalKeySettingTypes.AccessesSyncedTime, DateTime.MinValue.ToUniversalTime());
            }
            return clearedDatabase;
        }

        /// <summary>
        /// Loads the schedule rows for the organization and then runs one extra query per schedule
        /// to fill its `Items`. The returned collection is the same one the storage gave back, now
        /// with items attached. Ten schedules cost eleven storage calls; an empty result skips the
        /// item queries entirely.
        /// </summary>
        internal async Task<LockAccessScheduleCollection> GetLockAccessSchedulesByOrganisationId(string organizationId)
        {
            var accessSchedules = await Storage.GetLockAccessesSchedulesByOrganizationId(organizationId);
            foreach (var accessSchedule in accessSchedules) 
            {
                accessSchedule.Items = await Storage.GetLockAccessScheduleItemsByScheduleId(accessSchedule.ObjectId);
            }
            return accessSchedules;
        }

        /// <summary>
        /// Schedule rows are stored first. Then the `Items` of every schedule are flattened into
        /// one collection and written in a single storage call. The method returns true whenever
        /// neither call throws, because the storage results are not read.
        /// </summary>
        internal async Task<bool> StoreLockAccessSchedules(LockAccessScheduleCollection lockAccessSchedules)
        {
            var lockAccessScheduleItems = new LockAccessScheduleItemCollection();
            await Storage.StoreLockAccessSchedules(lockAccessSchedules);
            foreach (var lockAccessSchedule in lockAccessSchedules)
            {
                lockAccessScheduleItems.AddRange(lockAccessSchedule.Items);
            }
            await Storage.StoreLockAccessScheduleItems(lockAccessScheduleItems);
            return true;
        }

        /// <summary>
        /// Items are removed before the schedules they belong to, so no item rows are left pointing
        /// at schedules that were just deleted.
        /// </summary>
        internal async Task RemoveAllLockAccessSchedules()
        {
            await Storage.RemoveAllLockAccessScheduleItems();
            await Storage.RemoveAllLockAccessSchedules();
        }

        /// <summary>
        /// Forwards the organization id list to the storage, which removes the schedules matching
        /// those ids.
        /// </summary>
        internal Task RemoveLockAccessSchedules(List<string> organizationIds)
        {
            return Storage.RemoveLockAccessSchedulesByOrganizationIds(organizationIds);
        }

        /// <summary>
        /// Awaits the store but does not pass on the boolean it yields, so the returned task only
        /// signals completion. The same shape is used by the other `Store...` methods that assign
        /// `success`.
        /// </summary>
        internal async Task StoreBluetoothTags(BluetoothTagCollection bluetoothTags)
        {
            var success = await Storage.StoreBluetoothTags(bluetoothTags);
        }

        /// <summary>
        /// Forwards the client id to the storage lookup; whatever the storage returns for an
        /// unknown client is handed back as is.
        /// </summary>
        internal Task<BluetoothTag> GetBluetoothTagForClient(string clientId)
        {
            return Storage.GetBluetoothTagForClient(clientId);
        }

        /// <summary>
        /// Single-item store forwarded unchanged; the caller gets the storage task directly.
        /// </summary>
        public Task StoreAccessItem(AccessItem accessItemObject)
        {
            return Storage.StoreAccessItem(accessItemObject);
        }

        /// <summary>
        /// Bulk counterpart of `StoreAccessItem`, also forwarded unchanged.
        /// </summary>
        public Task StoreAccessItems(List<AccessItem> accessItemObjects)
        {
            return Storage.StoreAccessItems(accessItemObjects);
        }

        /// <summary>
        /// Deletes every access item keyed to the given lock key id. `RemoveLockKeyByObjectId`
        /// calls this after removing the key itself.
        /// </summary>
        public Task RemoveAllAccessItemsForLockKeyId(string lockKeyId)
        {
            return Storage.RemoveAllAccessItemsForLockKeyId(lockKeyId);
        }

        /// <summary>
        /// Awaits the bulk store of medicine cabinets and discards the storage's boolean result.
        /// </summary>
        public async Task StoreMedicineCabinets(List<MedicineCabinet> medicineCabinets)
        {
            var success = await Storage.StoreMedicineCabinets(medicineCabinets);
        }

        /// <summary>
        /// Awaits the bulk store of key safes and discards the storage's boolean result.
        /// </summary>
        public async Task StoreKeySafes(List<KeySafe> keySafes)
        {
            var success = await Storage.StoreKeySafes(keySafes);
        }

        /// <summary>
        /// Direct lookup by object id. `GetLocationsForClient` and `GetLocationByLockId` query the
        /// storage themselves instead of calling this.
        /// </summary>
        public Task<Location> GetLocationByObjectId(string id)
        {
            return Storage.GetLocationByObjectId(id);
        }

        public Task StoreLocation(Location locationObject)
        {
            return Storage.StoreLocation(locationObject);
        }

        /// <summary>
        /// Awaits the bulk store of locations and discards the storage's boolean result.
        /// </summary>
        public async Task StoreLocations(List<Location> locations)
        {
            var success = await Storage.StoreLocations(locations);
        }

        /// <summary>
        /// Which locks count as disconnected is decided by the storage query this forwards to.
        /// </summary>
        public Task<LockCollection> GetAllDisconnectedLocks()
        {
            return Storage.GetAllDisconnectedLocks();
        }

        /// <summary>
        /// Each disconnected lock is removed through `RemoveLockByObjectId`, so its keys and their
        /// access items go with it. The count returned is the number of locks found, not the number
        /// whose removal succeeded. Three disconnected locks with one failed removal still return
        /// 3.
        /// </summary>
        public async Task<int> RemoveAllDisconnectedLocks()
        {
            var result = await GetAllDisconnectedLocks();
            foreach (var l in result)
            {
                await RemoveLockByObjectId(l.ObjectId);
            }
            return result.Count;
        }

        /// <summary>
        /// Direct lookup by object id; the battery-status overload that takes an id also uses the
        /// storage's version of this lookup.
        /// </summary>
        public Task<Lock> GetLockByObjectId(string id)
        {
            return Storage.GetLockByObjectId(id);
        }

        public Task StoreLock(Lock lockObject)
        {
            return Storage.StoreLock(lockObject);
        }

        /// <summary>
        /// Awaits the bulk store of locks and discards the storage's boolean result.
        /// </summary>
        public async Task StoreLocks(List<Lock> lockObjects)
        {
            var success = await Storage.StoreLocks(lockObjects);
        }

        /// <summary>
        /// Cascades only when the lock row itself was removed. It then removes every lock key
        /// stored for that lock id, and each key removal also clears that key's access items. If
        /// the lock removal reports false, the keys and access items stay as they were.
        /// </summary>
        public async Task RemoveLockByObjectId(string id)
        {
            var success = await Storage.RemoveLockByObjectId(id);
            if (success)
            {
                var lockKeyObjects = await Storage.GetLockKeysForLockId(id);
                foreach (var lockkey in lockKeyObjects)
                {
                    await RemoveLockKeyByObjectId(lockkey.ObjectId);
                }
            }
        }

        /// <summary>
        /// Loads the lock by id and delegates to the overload below. An unknown id yields null
        /// there, so the call returns false and raises no event.
        /// </summary>
        public async Task<bool> UpdateLockBatteryStatus(string lockId, BatteryStatus batteryStatus, DateTime? becameCriticalOrWorseAt, TimeSpan criticalBatteryDenyLockCommunicationDelay)
        {
            var existingLock = await Storage.GetLockByObjectId(lockId);
            return await UpdateLockBatteryStatus(existingLock, batteryStatus, becameCriticalOrWorseAt, criticalBatteryDenyLockCommunicationDelay);
        }

        /// <summary>
        /// Returns true only when the lock changed and was stored successfully; only then is
        /// `LockBatteryStatusChanged` raised. Null locks and locks that are not battery powered
        /// return false immediately, without storing or logging.
        /// </summary>
        public async Task<bool> UpdateLockBatteryStatus(Lock existingLock, BatteryStatus batteryStatus, DateTime? becameCriticalOrWorseAt, TimeSpan criticalBatteryDenyLockCommunicationDelay)
        {
            if (existingLock == null || !existingLock.BatteryPowered)
            {
                return false;
            }
            Logger.Debug(DEBUG_TAG, $"Updateing lock {existingLock.ObjectId} with new battery status, {batteryStatus} CriticalSince: {becameCriticalOrWorseAt}");

            // Collects whether any of the three steps below touched the lock, so that one
            // `StoreLock` call covers them all.
            bool lockChanged = false;
            if (existingLock.LastKnownBatteryStatus != batteryStatus)
            {
                existingLock.LastKnownBatteryStatus = batteryStatus;
                lockChanged = true;
            }

            // The enum comparison treats `Critical` and higher values as critical-or-worse. The
            // critical timestamp is only set when the lock has none yet, so the first time a lock
            // became critical is kept across repeated reports. The timestamp is cleared only when
            // the status is below critical and the caller passes no time; passing a time with a
            // healthy status leaves the stored value alone.
            if ((!existingLock.BatteryStatusCriticalSince.HasValue && batteryStatus >= BatteryStatus.Critical) ||
                (!becameCriticalOrWorseAt.HasValue && batteryStatus < BatteryStatus.Critical))
            {
                existingLock.BatteryStatusCriticalSince = becameCriticalOrWorseAt;
                lockChanged = true;
            }

            // Overrides the status once the lock has been critical longer than the allowed delay.
            // For example, critical since 10:00 with a 2-hour delay checked at 12:30 gives 2.5
            // hours, which exceeds 2, so the status becomes `Discharged`. The stored timestamp is
            // subtracted from UTC now, so it must be in UTC.
            if (existingLock.BatteryStatusCriticalSince.HasValue)
            {
                var criticalBatteryDuration = TimeManager.GetTimeUTC() - existingLock.BatteryStatusCriticalSince.Value;
                if (criticalBatteryDuration > criticalBatteryDenyLockCommunicationDelay)
                {
                    Logger.Info(DEBUG_TAG, $"LockId {existingLock.ObjectId} has been critical for too long, marking as Discharged");
                    existingLock.LastKnownBatteryStatus = BatteryStatus.Discharged;
                    // `lockChanged` is set here even when the status already was `Discharged`. A
                    // lock past the delay is therefore stored again, and the event raised again,
                    // on every call.
                    lockChanged = true;
                }
            }

            // Short-circuit evaluation skips `StoreLock` entirely when nothing changed. The event
            // fires only after the store reports success, carrying the same mutated `Lock`
            // instance.
            if (lockChanged && await Storage.StoreLock(existingLock))
            {
                OnLockBatteryStatusChanged(existingLock);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raised with this manager as sender and the lock instance that was just stored, after a
        /// successful battery-status update.
        /// </summary>
        public event EventHandler<Lock> LockBatteryStatusChanged;
        /// <summary>
        /// The null-conditional invoke lets the update run when nobody subscribed. Handlers run
        /// synchronously inside the updating call, before it returns true.
        /// </summary>
        private void OnLockBatteryStatusChanged(Lock modifiedLock)
        {
            LockBatteryStatusChanged?.Invoke(this, modifiedLock);
        }

        /// <summary>
        /// The storage selects locks by their stored `LastKnownBatteryStatus`, which
        /// `UpdateLockBatteryStatus` maintains, including its forced `Discharged` value.
        /// </summary>
        public Task<LockCollection> GetLocksWithBatteryStatus(BatteryStatus batteryStatus)
        {
            return Storage.GetLocksWithBatteryStatus(batteryStatus);
        }

        public Task StoreLockKey(LockKey lockKeyObject)
        {
            return Storage.StoreLockKey(lockKeyObject);
        }

        /// <summary>
        /// Awaits the bulk store of lock keys and discards the storage's boolean result.
        /// </summary>
        public async Task StoreLockKeys(List<LockKey> lockKeyObjects)
        {
            var success = await Storage.StoreLockKeys(lockKeyObjects);
        }

        /// <summary>
        /// Removes the key row and then every access item keyed to that id. The second step runs
        /// without checking the first, so access items are cleared even if the key row was not
        /// found.
        /// </summary>
        public async Task RemoveLockKeyByObjectId(string id)
        {
            await Storage.RemoveLockKeyByObjectId(id);
            await RemoveAllAccessItemsForLockKeyId(id);
        }

        /// <summary>
        /// Key file lookups and stores forward directly to the storage by object id.
        /// </summary>
        internal Task<KeyFile> GetKeyFileByObjectId(string id)
        {
            return Storage.GetKeyFileByObjectId(id);
        }

        internal Task StoreKeyFile(KeyFile Object)
        {
			return Storage.StoreKeyFile(Object);
		}

        /// <summary>
        /// Bulk key-file store, forwarded unchanged so the caller gets the storage task itself.
        /// </summary>
        internal Task StoreKeyFiles(List<KeyFile> Objects)
        {
			return Storage.StoreKeyFiles(Objects);
		}

        public Task RemoveKeyFileByObjectId(string id)
        {
            return Storage.RemoveKeyFileByObjectId(id);
        }

        /// <summary>
        /// Offline passthru lookup by object id, forwarded unchanged.
        /// </summary>
        internal Task<OfflinePassthru> GetOfflinePassthruByObjectId(string id)
        {
            return Storage.GetOfflinePassthruByObjectId(id);
        }

        /// <summary>
        /// Awaits the bulk store and discards the storage's boolean result, as the other bulk
        /// stores here do.
        /// </summary>
        internal async Task StoreOfflinePassthrus(List<OfflinePassthru> Objects)
        {
			var success = await Storage.StoreOfflinePassthrus(Objects);
		}

		/// <summary>
		/// The existing file row with the same id is removed before storing, so the store acts as a
		/// replace. Parameters are replaced only when the file store succeeds: every parameter row
		/// keyed to the file's `ObjectId` is deleted, then `Object.Parameters` is written. If the
		/// file store fails, the earlier parameter rows stay in place.
		/// </summary>
		public async Task StoreParameterFile(ParameterFile Object)
		{
            await Storage.RemoveParameterFileById(Object.ObjectId);
            var storedFile = await Storage.StoreParameterFile(Object);
            if (storedFile)
            {
                await Storage.RemoveAllLockParameter(Object.ObjectId);
                var storedParameters = await Storage.StoreLockParameters(Object.Parameters);
            }
        }

        /// <summary>
        /// `filename` serves as both the file's object id and the key for its parameter rows, which
        /// matches how `StoreParameterFile` writes them. A missing file returns null without
        /// querying parameters.
        /// </summary>
        public async Task<ParameterFile> GetParameterFile(string filename)
        {
            var parFile = await Storage.GetParameterFileByObjectId(filename);
            if (parFile != null)
            {
                parFile.Parameters = await Storage.GetLockParameters(filename);
            }
            return parFile;
        }

        /// <summary>
        /// Single blacklist store, forwarded unchanged.
        /// </summary>
        public Task StoreLockBlacklist(LockBlacklist lockBlacklistObject)
        {
            return Storage.StoreLockBlacklist(lockBlacklistObject);
        }

        /// <summary>
        /// Bulk blacklist store, forwarded unchanged.
        /// </summary>
        public Task StoreLockBlacklists(List<LockBlacklist> lockBlacklistObjects)
        {
            return Storage.StoreLockBlacklists(lockBlacklistObjects);
        }
        
        /// <summary>
        /// Returns the firmware file records as the storage holds them; the content blobs live in a
        /// separate table read by `GetFirmwareContentByUUID`.
        /// </summary>
        public Task<FirmwareFileCollection> GetAllFirmwareFiles()
        {
            return Storage.GetAllFirmwareFiles();
        }

        public Task<FirmwareFile> GetFirmwareFileByUUID(string fileUUID)
        {
            return Storage.GetFirmwareFileByUUID(fileUUID);
        }

        /// <summary>
        /// Reads the separately stored firmware content for the given UUID, without going through
        /// the metadata record.
        /// </summary>
        public Task<FirmwareFileContent> GetFirmwareContentByUUID(string fileUUID)
        {
            return Storage.GetFirmwareFileContentByUUID(fileUUID);
        }

        /// <summary>
        /// Metadata is always written. Content goes to its own table only when the file is flagged
        /// as downloaded and actually carries content. The new content record takes the file's
        /// `ObjectId`, so that id links the two rows.
        /// </summary>
        public async Task StoreFirmwareFile(FirmwareFile firmwareFile)
        {
            await Storage.StoreFirmwareFile(firmwareFile);
            if (firmwareFile.HasDownloadedContent && firmwareFile.FileContent != null)
            {
                await Storage.StoreFirmwareFileContent(new FirmwareFileContent
                {
                    ObjectId = firmwareFile.ObjectId,
                    Content = firmwareFile.FileContent.Content
                });
            }
        }

        /// <summary>
        /// Removes the metadata and then the content for the same UUID, so neither is left without
        /// the other.
        /// </summary>
        public async Task RemoveFirmwareFileByUUID(string fileUUID)
        {
            await Storage.RemoveFirmwareFileByUUID(fileUUID);
            await Storage.RemoveFirmwareFileContentByUUID(fileUUID);
        }

        /// <summary>
        /// Keeps the metadata record but drops its content. `HasDownloadedContent` is cleared
        /// before the record is stored again, so the record no longer claims content that was just
        /// deleted. A UUID with no metadata logs a warning and returns without touching the content
        /// table.
        /// </summary>
        public async Task RemoveFirmwareContentByUUID(string fileUUID)
        {
            var firmware = await Storage.GetFirmwareFileByUUID(fileUUID);
            if (firmware == null)
            {
                Logger.Warn(DEBUG_TAG, "Firmware file was not found when trying to remove content.");
                return;
            }

            firmware.HasDownloadedContent = false;
            await Storage.RemoveFirmwareFileContentByUUID(fileUUID);
            await Storage.StoreFirmwareFile(firmware);
        }

        /// <summary>
        /// Only two flags are weighed here. A firmware flagged `B3Fota` but not `Critical` is
        /// deleted along with its content. One flagged both keeps its record with `IsB3Fota`
        /// cleared, and files without the flag are untouched.
        /// </summary>
        public async Task RemoveFirmwaresMarkedAsB3Fota()
        {
            Logger.Info(DEBUG_TAG, "Clearing firmwares marked as B3Fota");
            var firmwares = await Storage.GetAllFirmwareFiles();
            foreach (var firm in firmwares)
            {
                if (firm.IsB3Fota && !firm.IsCritical)
                {
                    Logger.Debug(DEBUG_TAG, $"Removing firmware {firm.UUID}. Is only marked as B3Fota");
                    await RemoveFirmwareFileByUUID(firm.UUID);
                }
                else if (firm.IsB3Fota && firm.IsCritical)
                {
                    Logger.Debug(DEBUG_TAG, $"Removing B3Fota-flag for firmware {firm.UUID}. Since it also has other flags");
                    firm.IsB3Fota = false;
                    // Goes through `StoreFirmwareFile`, so content is written again only if this
                    // loaded entry has `HasDownloadedContent` set and a non-null `FileContent`.
                    await StoreFirmwareFile(firm);
                }
            }
        }

        /// <summary>
        /// Mirror of `RemoveFirmwaresMarkedAsB3Fota` with the roles swapped. Critical-only files
        /// are deleted, and files flagged both keep their record with `IsCritical` cleared.
        /// </summary>
        public async Task RemoveFirmwaresMarkedAsCritical()
        {
            Logger.Info(DEBUG_TAG, "Clearing firmwares marked as Critical");
            var firmwares = await Storage.GetAllFirmwareFiles();
            foreach (var firm in firmwares)
            {
                if (firm.IsCritical && !firm.IsB3Fota)
                {
                    Logger.Debug(DEBUG_TAG, $"Removing firmware {firm.UUID}. Is only marked as Critical");
                    await RemoveFirmwareFileByUUID(firm.UUID);
                }
                else if (firm.IsCritical && firm.IsB3Fota)
                {
                    Logger.Debug(DEBUG_TAG, $"Removing Critical-flag for firmware {firm.UUID}. Since it also has other flags");
                    firm.IsCritical = false;
                    await StoreFirmwareFile(firm);
                }
            }
        }

        /// <summary>
        /// Lookups by device address or serial number forward straight to the storage and return
        /// what it finds for each key.
        /// </summary>
        public Task<Lock> GetLockByDeviceAddress(string deviceAddress)
        {
            return Storage.GetLockByDeviceAddress(deviceAddress);
        }

        public Task<BluetoothTag> GetBluetoothTagByDeviceAddress(string deviceAddress)
        {
            return Storage.GetBluetoothTagByDeviceAddress(deviceAddress);
        }

        public Task<Lock> GetLockBySerialnumber(string serialnumber)
        {
            return Storage.GetLockBySerialNumber(serialnumber);
        }

        public Task<BluetoothTag> GetBluetoothTagBySerialnumber(string serialnumber)
        {
            return Storage.GetBluetoothTagBySerialnumber(serialnumber);
        }

        /// <summary>
        /// Lists the client links stored for one report id; `RemoveReport` deletes these same links
        /// after removing the report.
        /// </summary>
        internal Task<LockReportClientCollection> GetLockReportClientsForReport(string reportId)
        {
            return Storage.GetLockReportClientsForReport(reportId);
        }

        internal Task StoreLockReportClient(LockReportClient lockReportClient)
        {
            return Storage.StoreLockReportClient(lockReportClient);
        }

        internal Task RemoveAllLockReportClientsForReport(string reportId)
        {
            return Storage.RemoveAllLockReportClientsForReportId(reportId);
        }

        /// <summary>
        /// Routes a report to its per-type table by testing its runtime type in order; the first
        /// matching branch wins. If one report type derived from another listed earlier, it would
        /// land in the earlier type's table. A report type added here also needs a branch in
        /// `RemoveReport` and a query in `GetAllUnsubmittedReports`.
        /// </summary>
        internal async Task StoreReport(Report report)
        {
            if (report is ArrivedLockReport arrivedLockReport)
            {
                await Storage.StoreArrivedLockReport(arrivedLockReport);
            }
            else if (report is BatteryChangeLockReport batteryChangeLockReport)
            {
                await Storage.StoreBatteryChangeLockReport(batteryChangeLockReport);
            }
            else if (report is BatteryStatusLockReport batteryStatusLockReport)
            {
                await Storage.StoreBatteryStatusLockReport(batteryStatusLockReport);
            }
            else if (report is CommunicationFailedLockReport communicationFailedLockReport)
            {
                await Storage.StoreCommunicationFailedLockReport(communicationFailedLockReport);
            }
            else if (report is LockBlacklistInstalledVersionLockReport lockBlacklistInstalledVersionLockReport)
            {
                await Storage.StoreLockBlacklistInstalledVersionLockReport(lockBlacklistInstalledVersionLockReport);
            }
            else if (report is KeyFileVersionLockReport keyFileVersionLockReport)
            {
                await Storage.StoreKeyFileVersionLockReport(keyFileVersionLockReport);
            }
            else if (report is LockedLockReport lockedLockReport)
            {
                await Storage.StoreLockedLockReport(lockedLockReport);
            }
            else if (report is SoftwareVersionLockReport softwareVersionLockReport)
            {
                await Storage.StoreSoftwareVersionLockReport(softwareVersionLockReport);
            }
            else if (report is UnlockedLockReport unlockedLockReport)
            {
                await Storage.StoreUnlockedLockReport(unlockedLockReport);
            }
            else if (report is UploadLogFileLockReport uploadLogFileLockReport)
            {
                await Storage.StoreUploadLogFileLockReport(uploadLogFileLockReport);
            }
            else if (report is UploadCountersLockReport uploadCountersLockReport)
            {
                await Storage.StoreUploadCountersLockReport(uploadCountersLockReport);
            }
            else if (report is UploadLockDataLockReport uploadLockDataLockReport)
            {
                await Storage.StoreUploadLockDataLockReport(uploadLockDataLockReport);
            }
            else if (report is UploadParametersLockReport uploadParametersLockReport)
            {
                await Storage.StoreUploadParametersLockReport(uploadParametersLockReport);
            }
            else if (report is UploadSeedsLockReport uploadSeedsLockReport)
            {
                await Storage.StoreUploadSeedsLockReport(uploadSeedsLockReport);
            }
            else if (report is WentLockReport wentLockReport)
            {
                await Storage.StoreWentLockReport(wentLockReport);
            }
            else if (report is PassthruUsedLockReport passthruUsedLockReport)
            {
                await Storage.StorePassthruUsedLockReport(passthruUsedLockReport);
            }
            else if (report is OfflinePassthruUsedLockReport offlinePassthruUsedLockReport)
            {
                await Storage.StoreOfflinePassthruUsedLockReport(offlinePassthruUsedLockReport);
            }
            else if (report is IsBatteryPoweredLockReport isBatteryPoweredLockReport)
            {
                await Storage.StoreIsBatteryPoweredLockReport(isBatteryPoweredLockReport);
            }
            else if (report is TemperatureValueLockReport temperatureValueLockReport)
            {
                await Storage.StoreTemperatureValueLockReport(temperatureValueLockReport);
            }
            else if (report is RequiresLiftedDoorHandleBeforeLockingLockReport)
            {
                await Storage.StoreRequiresLiftedDoorHandleBeforeLockingLockReport((RequiresLiftedDoorHandleBeforeLockingLockReport)report);
            }
            else if (report is SoftwareUpdateStartedLockReport)
            {
                await Storage.StoreSoftwareUpdateStartedLockReport((SoftwareUpdateStartedLockReport)report);
            }
            else if (report is SoftwareUpdateEndedLockReport)
            {
                await Storage.StoreSoftwareUpdateEndedLockReport((SoftwareUpdateEndedLockReport)report);
            }
            else if (report is SoftwareUpdateAbortedLockReport)
            {
                await Storage.StoreSoftwareUpdateAbortedLockReport((SoftwareUpdateAbortedLockReport)report);
            }
            else if (report is B3FotaFirmwareAppliedLockReport)
            {
                await Storage.StoreB3FotaFirmwareAppliedLockReport((B3FotaFirmwareAppliedLockReport)report);
            }
            else if (report is B3FotaSessionEndedLockReport)
            {
                await Storage.StoreB3FotaSessionEndedLockReport((B3FotaSessionEndedLockReport)report);
            }
            else if (report is B3FotaSupportedLockReport)
            {
                await Storage.StoreB3FotaSupportedLockReport((B3FotaSupportedLockReport)report);
            }
            else if (report is BootloaderVersionLockReport)
            {
                await Storage.StoreBootloaderVersionLockReport((BootloaderVersionLockReport)report);
            }
            else if (report is MeasuringEnergyCostSupportedLockReport)
            {
                await Storage.StoreMeasuringEnergyCostSupportedLockReport((MeasuringEnergyCostSupportedLockReport)report);
            }
            else if (report is BatteryResistorSupportedLockReport)
            {
                await Storage.StoreBatteryResistorSupportedLockReport((BatteryResistorSupportedLockReport)report);
            }
            else
            {
                // Unlisted report types end up here, and the exception names the full runtime
                // type. A null report fails every test and throws a `NullReferenceException` at
                // `GetType` instead.
                throw new SharedCoreException(SharedCoreErrorCode.UnknownError, "Failed storing report. Type not supported; " + report.GetType().FullName);
            }
        }

        /// <summary>
        /// Uses the same type dispatch as `StoreReport` to delete the report row by its `ObjectId`.
        /// An unlisted type throws before any deletion takes place.
        /// </summary>
        internal async Task RemoveReport(Report report)
        {
            if (report is ArrivedLockReport arrivedLockReport)
            {
                await Storage.RemoveArrivedLockReportByObjectId(arrivedLockReport.ObjectId);
            }
            else if (report is BatteryChangeLockReport batteryChangeLockReport)
            {
                await Storage.RemoveBatteryChangeLockReportByObjectId(batteryChangeLockReport.ObjectId);
            }
            else if (report is BatteryStatusLockReport batteryStatusLockReport)
            {
                await Storage.RemoveBatteryStatusLockReportByObjectId(batteryStatusLockReport.ObjectId);
            }
            else if (report is CommunicationFailedLockReport communicationFailedLockReport)
            {
                await Storage.RemoveCommunicationFailedLockReportByObjectId(communicationFailedLockReport.ObjectId);
            }
            else if (report is LockBlacklistInstalledVersionLockReport lockBlacklistInstalledVersionLockReport)
            {
                await Storage.RemoveLockBlacklistInstalledVersionLockReportByObjectId(lockBlacklistInstalledVersionLockReport.ObjectId);
            }
            else if (report is KeyFileVersionLockReport keyFileVersionLockReport)
            {
                await Storage.RemoveKeyFileVersionLockReportByObjectId(keyFileVersionLockReport.ObjectId);
            }
            else if (report is LockedLockReport lockedLockReport)
            {
                await Storage.RemoveLockedLockReportByObjectId(lockedLockReport.ObjectId);
            }
            else if (report is SoftwareVersionLockReport softwareVersionLockReport)
            {
                await Storage.RemoveSoftwareVersionLockReportByObjectId(softwareVersionLockReport.ObjectId);
            }
            else if (report is UnlockedLockReport unlockedLockReport)
            {
                await Storage.RemoveUnlockedLockReportByObjectId(unlockedLockReport.ObjectId);
            }
            else if (report is UploadLogFileLockReport uploadLogFileLockReport)
            {
                await Storage.RemoveUploadLogFileLockReportByObjectId(uploadLogFileLockReport.ObjectId);
            }
            else if (report is UploadCountersLockReport uploadCountersLockReport)
            {
                await Storage.RemoveUploadCountersLockReportByObjectId(uploadCountersLockReport.ObjectId);
            }
            else if (report is UploadLockDataLockReport uploadLockDataLockReport)
            {
                await Storage.RemoveUploadLockDataLockReportByObjectId(uploadLockDataLockReport.ObjectId);
            }
            else if (report is UploadParametersLockReport uploadParametersLockReport)
            {
                await Storage.RemoveUploadParametersLockReportByObjectId(uploadParametersLockReport.ObjectId);
            }
            else if (report is UploadSeedsLockReport uploadSeedsLockReport)
            {
                await Storage.RemoveUploadSeedsLockReportByObjectId(uploadSeedsLockReport.ObjectId);
            }
            else if (report is WentLockReport wentLockReport)
            {
                await Storage.RemoveWentLockReportByObjectId(wentLockReport.ObjectId);
            }
            else if (report is PassthruUsedLockReport passthruUsedLockReport)
            {
                await Storage.RemovePassthruUsedLockReportByObjectId(passthruUsedLockReport.ObjectId);
            }
            else if (report is OfflinePassthruUsedLockReport offlinePassthruUsedLockReport)
            {
                await Storage.RemoveOfflinePassthruUsedLockReportByObjectId(offlinePassthruUsedLockReport.ObjectId);
            }
            else if (report is IsBatteryPoweredLockReport isBatteryPoweredLockReport)
            {
                await Storage.RemoveIsBatteryPoweredLockReportByObjectId(isBatteryPoweredLockReport.ObjectId);
            }
            else if (report is TemperatureValueLockReport temperatureValueLockReport)
            {
                await Storage.RemoveTemperatureValueLockReportByObjectId(temperatureValueLockReport.ObjectId);
            }
            else if (report is RequiresLiftedDoorHandleBeforeLockingLockReport)
            {
                await Storage.RemoveRequiresLiftedDoorHandleBeforeLockingLockReportByObjectId(report.ObjectId);
            }
            else if (report is SoftwareUpdateStartedLockReport)
            {
                await Storage.RemoveSoftwareUpdateStartedLockReportByObjectId(report.ObjectId);
            }
            else if (report is SoftwareUpdateEndedLockReport)
            {
                await Storage.RemoveSoftwareUpdateEndedLockReportByObjectId(report.ObjectId);
            }
            else if (report is SoftwareUpdateAbortedLockReport)
            {
                await Storage.RemoveSoftwareUpdateAbortedLockReportByObjectId(report.ObjectId);
            }
            else if (report is B3FotaFirmwareAppliedLockReport)
            {
                await Storage.RemoveB3FotaFirmwareAppliedLockReportByObjectId(report.ObjectId);
            }
            else if (report is B3FotaSessionEndedLockReport)
            {
                await Storage.RemoveB3FotaSessionEndedLockReportByObjectId(report.ObjectId);
            }
            else if (report is B3FotaSupportedLockReport)
            {
                await Storage.RemoveB3FotaSupportedLockReportByObjectId(report.ObjectId);
            }
            else if (report is BootloaderVersionLockReport)
            {
                await Storage.RemoveBootloaderVersionLockReportByObjectId(report.ObjectId);
            }
            else if (report is MeasuringEnergyCostSupportedLockReport)
            {
                await Storage.RemoveMeasuringEnergyCostSupportedLockReportByObjectId(report.ObjectId);
            }
            else if (report is BatteryResistorSupportedLockReport)
            {
                await Storage.RemoveBatteryResistorSupportedLockReportByObjectId(report.ObjectId);
            }
            else
            {
                throw new SharedCoreException(SharedCoreErrorCode.UnknownError, "Failed remove report. Type not supported; " + report.GetType().FullName);
            }
            // Reached only after a branch above removed the report, so the client links are
            // cleared for reports that were dispatched successfully.
            await RemoveAllLockReportClientsForReport(report.ObjectId);
        }

        /// <summary>
        /// Queries every report table for its unsynchronized rows in sequence and merges them into
        /// one collection. An empty table simply contributes nothing.
        /// </summary>
        internal async Task<ReportCollection<Report>> GetAllUnsubmittedReports()
        {
            ReportCollection<Report> allUnsynchronizedReports = new ReportCollection<Report>();

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedArrivedLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedBatteryChangeLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedBatteryStatusLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedCommunicationFailedLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedLockBlacklistInstalledVersionLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedKeyFileVersionLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedLockedLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedSoftwareVersionLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedUnlockedLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedUploadLogFileLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedUploadCountersLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedUploadLockDataLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedUploadParametersLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedUploadSeedsLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedWentLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedPassthruUsedLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedOfflinePassthruUsedLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedIsBatteryPoweredLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedTemperatureValueLockReports());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedRequiresLiftedDoorHandleBeforeLockingLockReport());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedSoftwareUpdateStartedLockReport());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedSoftwareUpdateEndedLockReport());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedSoftwareUpdateAbortedLockReport());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedB3FotaFirmwareAppliedLockReport());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedB3FotaSessionEndedLockReport());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedB3FotaSupportedLockReport());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedBootloaderVersionLockReport());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedBatteryResistorSupportedLockReport());

            allUnsynchronizedReports.AddRange(await Storage.GetAllUnsynchronizedMeasuringEnergyCostSupportedLockReport());

            // Orders the merged reports oldest first by `Created`. `List.Sort` is not stable, so
            // reports with identical `Created` values may not keep their table order; rows at
            // 10:05, 10:01 and 10:03 come out as 10:01, 10:03, 10:05.
            allUnsynchronizedReports.Sort((b1, b2) => b1.Created.CompareTo(b2.Created));

            return allUnsynchronizedReports;
        }

        /// <summary>
        /// Only the first lock key the storage returns for the lock is consulted. No keys, or an
        /// expired first key, yields an empty collection rather than null.
        /// </summary>
        public async Task<AccessItemCollection> GetAllAccessItemForLock(string lockId)
        {
            var lockKeys = await Storage.GetLockKeysForLockId(lockId);
            if (lockKeys.Count == 0)
            {
                Logger.Debug(DEBUG_TAG, $"No key(s) found for lock id: {lockId}");
                return new AccessItemCollection();
            }
            var lockKey = lockKeys[0];
            // Strictly-after comparison: at the exact expiry instant the key still counts as
            // valid, which matches the strict check in `SanitizeExpiredAccessItemsForLock`.
            if (TimeManager.GetTimeUTC() > lockKey.AccessesExpiresAt)
            {
                Logger.Debug(DEBUG_TAG, $"Key has expired for lock id: {lockId}");
                return new AccessItemCollection();
            }
            return await Storage.GetAccessItemsForLockKeyId(lockKey.ObjectId);
        }

        /// <summary>
        /// Returns the earliest `AccessesExpiresAt` across all lock keys, including keys that have
        /// already expired. For keys expiring at 09:00 and 07:30 it returns 07:30. With no keys,
        /// `DateTime.MaxValue` comes back as the "nothing expires" value.
        /// </summary>
        public async Task<DateTime> GetClosestLockKeyExpirationDateTime()
        {
            var lockKeys = await Storage.GetAllLockKeys();
            var closestDateTime = DateTime.MaxValue;
            foreach (var lk in lockKeys)
            {
                if (lk.AccessesExpiresAt < closestDateTime)
                {
                    closestDateTime = lk.AccessesExpiresAt;
                }
            }
            return closestDateTime;
        }

        /// <summary>
        /// Sums the per-lock results. The total counts removed lock keys, one per expired key, not
        /// individual access items.
        /// </summary>
        public async Task<int> SanitizeExpiredAccessItemsForAllLocks()
        {
            var locks = await Storage.GetAllLocks();
            var nbrOfSanitizedAccessItems = 0;
            foreach (var l in locks)
            {
                nbrOfSanitizedAccessItems += await SanitizeExpiredAccessItemsForLock(l.ObjectId);
            }
            return nbrOfSanitizedAccessItems;
        }

        /// <summary>
        /// Each key is checked against a fresh UTC time. Every expired key is removed through
        /// `RemoveLockKeyByObjectId`, which also deletes that key's access items.
        /// </summary>
        public async Task<int> SanitizeExpiredAccessItemsForLock(string lockId)
        {
            var lockKeys = await Storage.GetLockKeysForLockId(lockId);
            var nbrOfSanitizedAccessItems = 0;
            foreach (var lk in lockKeys)
            {
                // Timestamps are masked with `MaskWithStars` before logging, so the developer log
                // shows only the masked text.
                Logger.Developer(DEBUG_TAG, $"Check lock {lockId}'s keys for expiration; {lk.AccessesCreatedAt.ToString().MaskWithStars()}, {lk.AccessesExpiresAt.ToString().MaskWithStars()}");
                // A key expiring exactly now is kept. The removal happens only once the current
                // time has passed the expiry.
                if (lk.AccessesExpiresAt < TimeManager.GetTimeUTC())
                {
                    Logger.Debug(DEBUG_TAG, $"Key for lock {lockId}'s expired @ {lk.AccessesExpiresAt.ToString().MaskWithStars()}, and is hereby removed!");
                    await RemoveLockKeyByObjectId(lk.ObjectId);
                    nbrOfSanitizedAccessItems++;
                }
            }
            return nbrOfSanitizedAccessItems;
        }

        /// <summary>
        /// Returns the first blacklist the storage lists for the lock. Null is returned both when
        /// the storage gives null and when it gives an empty list.
        /// </summary>
        public async Task<LockBlacklist> GetLockBlacklistForLock(string lockId)
        {
            var lockBlackList = await Storage.GetLockBlacklistsForLockId(lockId);
            if ((lockBlackList == null) || (lockBlackList.Count == 0))
            {
                Logger.Debug(DEBUG_TAG, $"No blacklist found for lock id: {lockId}");
                return null;
            }
            return lockBlackList[0];
        }

        /// <summary>
        /// Brings the group's location mappings in line with `locationIds`. Stored mappings not in
        /// the list are deleted, listed ids without a mapping are added, and matches are kept
        /// untouched. For stored {A,B} and requested {B,C}: A is removed, B is kept, C is added.
        /// Ids should be distinct, because a new id listed twice gets two new mappings.
        /// </summary>
        public async Task UpdateLocationRelationsToGroup(string groupId, List <string> locationIds)
        {
            var existingMappings = await Storage.GetGroupLocationMappingsByGroup(groupId);
            var currentLocationIds = new List<string>();
            List<GroupLocationMapping> deletedMappings = new List<GroupLocationMapping>();
            List<GroupLocationMapping> addedMappings = new List<GroupLocationMapping>();
            foreach (var m in existingMappings)
            {
                if (!locationIds.Contains(m.LocationId))
                {
                    deletedMappings.Add(m);
                }
                else
                {
                    currentLocationIds.Add(m.LocationId);
                }
            }
            // Deletions are written before additions; both calls run even when their list is
            // empty.
            await Storage.RemoveGroupLocationMappings(deletedMappings);
            foreach (var locationId in locationIds)
            {
                if (!currentLocationIds.Contains(locationId))
                {
                    addedMappings.Add(new GroupLocationMapping { LocationId = locationId, GroupId = groupId });
                }
            }
            await Storage.StoreGroupLocationMappings(addedMappings);
        }

        public Task<GroupLocationMappingCollection> GetLocationGroupMappingsByGroup(string groupId)
        {
            return Storage.GetGroupLocationMappingsByGroup(groupId);
        }

        /// <summary>
        /// Same diff as `UpdateLocationRelationsToGroup`, applied to key-safe mappings: stale ones
        /// are removed first, then missing ones are added.
        /// </summary>
        public async Task UpdateKeySafeRelationsToGroup(string groupId, List<string> keySafeIds)
        {
            var existingMappings = await Storage.GetGroupKeySafeMappingsByGroup(groupId);
            var currentKeySafeIds = new List<string>();
            List<GroupKeySafeMapping> deletedMappings = new List<GroupKeySafeMapping>();
            List<GroupKeySafeMapping> addedMappings = new List<GroupKeySafeMapping>();
            foreach (var m in existingMappings)
            {
                if (!keySafeIds.Contains(m.KeySafeId))
                {
                    deletedMappings.Add(m);
                }
                else
                {
                    currentKeySafeIds.Add(m.KeySafeId);
                }
            }
            await Storage.RemoveGroupKeySafeMappings(deletedMappings);
            foreach (var keySafeId in keySafeIds)
            {
                if (!currentKeySafeIds.Contains(keySafeId))
                {
                    addedMappings.Add(new GroupKeySafeMapping { KeySafeId = keySafeId, GroupId = groupId });
                }
            }
            await Storage.StoreGroupKeySafeMappings(addedMappings);
        }

        /// <summary>
        /// Same diff again, applied to medicine-cabinet mappings for the group.
        /// </summary>
        public async Task UpdateMedicineCabinetRelationsToGroup(string groupId, List<string> medicineCabinetIds)
        {
            var existingMappings = await Storage.GetGroupMedicineCabinetMappingsByGroup(groupId);
            var currentMedicineCabinetIds = new List<string>();
            List<GroupMedicineCabinetMapping> deletedMappings = new List<GroupMedicineCabinetMapping>();
            List<GroupMedicineCabinetMapping> addedMappings = new List<GroupMedicineCabinetMapping>();
            foreach (var m in existingMappings)
            {
                if (!medicineCabinetIds.Contains(m.MedicineCabinetId))
                {
                    deletedMappings.Add(m);
                }
                else
                {
                    currentMedicineCabinetIds.Add(m.MedicineCabinetId);
                }
            }
            await Storage.RemoveGroupMedicineCabinetMappings(deletedMappings);
            foreach (var medicineCabinetId in medicineCabinetIds)
            {
                if (!currentMedicineCabinetIds.Contains(medicineCabinetId))
                {
                    addedMappings.Add(new GroupMedicineCabinetMapping { MedicineCabinetId = medicineCabinetId, GroupId = groupId });
                }
            }
            await Storage.StoreGroupMedicineCabinetMappings(addedMappings);
        }

        /// <summary>
        /// Checks the groups one query at a time and stops at the first mapping found. An empty
        /// group list returns false without querying.
        /// </summary>
        public async Task<bool> HasGroupMedicineCabinetMapping(List<string> groupIds, string medicineCabinetId)
        {
            foreach (var groupId in groupIds)
            {
                var hasMapping = await Storage.HasGroupMedicineCabinetMapping(groupId, medicineCabinetId);
                if (hasMapping)
                {
                    return hasMapping;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves each client-location mapping to its location. Mappings whose location the
        /// storage no longer returns are skipped, so the result can be shorter than the mapping
        /// list.
        /// </summary>
        public async Task<LocationCollection> GetLocationsForClient(string clientId)
        {
            var clientLocationMappings = await Storage.GetClientLocationMappingsByClientId(clientId);
            var locations = new LocationCollection();
            foreach (var mapping in clientLocationMappings)
            {
                var location = await Storage.GetLocationByObjectId(mapping.LocationId);
                if (location != null)
                {
                    locations.Add(location);
                }
            }
            return locations;
        }

        /// <summary>
        /// Finds key safes through the generic holder mappings for the lock, keeping only holders
        /// of type `KeySafe`. Mappings to other holder types are ignored.
        /// </summary>
        public async Task<KeySafeCollection> GetKeySafesForLock(string lockId)
        {
            var keysafeCollection = new KeySafeCollection();
            var renritoObjectRenritoObjectHolderMappings = await Storage.GetRenritoObjectRenritoObjectHolderMappingsByRenritoObject(lockId, RenritoObjectType.Lock);
            foreach (var mapping in renritoObjectRenritoObjectHolderMappings)
            {
                if (mapping.RenritoObjectHolderType == RenritoObjectHolderType.KeySafe)
                {
                    var keysafe = await Storage.GetKeySafeByObjectId(mapping.RenritoObjectHolderId);
                    if (keysafe != null)
                    {
                        keysafeCollection.Add(keysafe);
                    }
                }
            }
            return keysafeCollection;
        }

        /// <summary>
        /// Uses the dedicated client-key-safe mapping table, not the generic holder mappings, and
        /// skips key safes the storage no longer returns.
        /// </summary>
        public async Task<KeySafeCollection> GetKeySafesForClient(string clientId)
        {
            var clientKeysafeMappings = await Storage.GetClientKeySafeMappingsByClientId(clientId);
            var keySafes = new KeySafeCollection();
            foreach (var mapping in clientKeysafeMappings)
            {
                var keySafe = await Storage.GetKeySafeByObjectId(mapping.KeySafeId);
                if (keySafe != null)
                {
                    keySafes.Add(keySafe);
                }
            }
            return keySafes;
        }

        /// <summary>
        /// A cabinet is returned only if it is mapped to the client and also mapped to at least one
        /// group from `GetGroupsForResource` for the current user. With 2 groups and 3 client
        /// cabinets that match none, this costs 6 group-mapping queries, plus one query per
        /// accepted cabinet.
        /// </summary>
        public async Task<MedicineCabinetCollection> GetMedicineCabinetsForClient(string clientId, IDigitalKeyAuthorization authorization)
        {
            ICollection<Group> groups = await GetGroupsForResource(authorization.CurrentUserId);
            var clientMedicineCabinetMappings = await Storage.GetClientMedicineCabinetMappingsByClientId(clientId);
            var medicineCabinets = new MedicineCabinetCollection();
            foreach (var mapping in clientMedicineCabinetMappings)
            {
                // The group id list is rebuilt from `groups` for every mapping; the result is the
                // same on each pass.
                var hasMapping = await HasGroupMedicineCabinetMapping(groups.Select(g => g.ObjectId).ToList(), mapping.MedicineCabinetId);
                if (hasMapping)
                {
                    var medicineCabinet = await Storage.GetMedicineCabinetByObjectId(mapping.MedicineCabinetId);
                    if (medicineCabinet != null)
                    {
                        medicineCabinets.Add(medicineCabinet);
                    }
                }
            }
            return medicineCabinets;
        }

        /// <summary>
        /// Resolves each client-location mapping for the location to its client, skipping clients
        /// the storage no longer returns.
        /// </summary>
        public async Task<ClientCollection> GetClientsForLocation(string locationId)
        {
            var clientLocationMappings = await Storage.GetClientLocationMappingsByLocationId(locationId);
            var clients = new ClientCollection();
            foreach (var mapping in clientLocationMappings)
            {
                var client = await Storage.GetClientByObjectId(mapping.ClientId);
                if (client != null)
                {
                    clients.Add(client);
                }
            }
            return clients;
        }

        /// <summary>
        /// Same resolution as `GetClientsForLocation`, driven by the client-key-safe mappings for
        /// the key safe.
        /// </summary>
        public async Task<ClientCollection> GetClientsForKeysafe(string keysafeId)
        {
            var clientKeysafeMappings = await Storage.GetClientKeySafeMappingsByKeySafeId(keysafeId);
            var clients = new ClientCollection();
            foreach (var mapping in clientKeysafeMappings)
            {
                var client = await Storage.GetClientByObjectId(mapping.ClientId);
                if (client != null)
                {
                    clients.Add(client);
                }
            }
            return clients;
        }

        /// <summary>
        /// Same resolution again, driven by the client-medicine-cabinet mappings for the cabinet.
        /// </summary>
        public async Task<ClientCollection> GetClientsForMedicineCabinet(string medicineCabinetId)
        {
            var clientMedicineCabinetMappings = await Storage.GetClientMedicineCabinetMappingsByMedicineCabinetId(medicineCabinetId);
            var clients = new ClientCollection();
            foreach (var mapping in clientMedicineCabinetMappings)
            {
                var client = await Storage.GetClientByObjectId(mapping.ClientId);
                if (client != null)
                {
                    clients.Add(client);
                }
            }
            return clients;
        }

        /// <summary>
        /// The count is logged before storing, so a null list throws at `Count` before the storage
        /// is reached.
        /// </summary>
        public async Task StoreClientRelationsToLocation(List<ClientLocationMapping> clientLocationMappings)
        {
            Logger.Debug(DEBUG_TAG, $"Storing {clientLocationMappings.Count} ClientLocationMapping ");
            var success = await Storage.StoreClientLocationMappings(clientLocationMappings);
        }

        /// <summary>
        /// Raw mapping rows for one key safe, without resolving them to clients as
        /// `GetClientsForKeysafe` does.
        /// </summary>
        internal Task<ClientKeySafeMappingCollection> GetClientKeySafeMappingsByKeySafeId(string keysafeId)
        {
            return Storage.GetClientKeySafeMappingsByKeySafeId(keysafeId);
        }

        /// <summary>
        /// Logs the count, then awaits the bulk store and discards the storage's boolean result.
        /// </summary>
        public async Task StoreClientRelationsToKeySafe(List<ClientKeySafeMapping> clientKeySafeMappings)
        {
            Logger.Debug(DEBUG_TAG, $"Storing {clientKeySafeMappings.Count} ClientKeySafeMapping ");
            var success = await Storage.StoreClientKeySafeMappings(clientKeySafeMappings);
        }

        /// <summary>
        /// Raw mapping rows for one medicine cabinet, without resolving them to clients as
        /// `GetClientsForMedicineCabinet` does.
        /// </summary>
        internal Task<ClientMedicineCabinetMappingCollection> GetClientMedicineCabinetMappingsByMedicineCabinetId(string medicineCabinetId)
        {
            return Storage.GetClientMedicineCabinetMappingsByMedicineCabinetId(medicineCabinetId);
        }

        /// <summary>
        /// Logs the count, then awaits the bulk store and discards the storage's boolean result.
        /// </summary>
        public async Task StoreClientRelationsToMedicineCabinet(List<ClientMedicineCabinetMapping> clientMedicineCabinetMappings)
        {
            Logger.Debug(DEBUG_TAG, $"Storing {clientMedicineCabinetMappings.Count} ClientMedicineCabinetMapping ");
            var success = await Storage.StoreClientMedicineCabinetMappings(clientMedicineCabinetMappings);
        }

        /// <summary>
        /// `T` is the holder type wanted and `D` the list type to fill. Each mapping's holder is
        /// loaded by id and type, then cast with `as T`. A holder of another type, like a missing
        /// one, becomes null and is skipped without error.
        /// </summary>
        public async Task<D> GetRenritoObjectHoldersForRenritoObject<T, D>(string renritoObjectId, RenritoObjectType renritoObjectType)
            where T : RenritoObjectHolder
            where D : List<T>, new()
        {
            var mappings = await Storage.GetRenritoObjectRenritoObjectHolderMappingsByRenritoObject(renritoObjectId, renritoObjectType);
            D renritoObjectHolders = new D();
            foreach (var mapping in mappings)
            {
                var renritoObjectHolder = await Storage.GetRenritoObjectHolder(mapping.RenritoObjectHolderId, mapping.RenritoObjectHolderType) as T;
                if (renritoObjectHolder != null)
                {
                    renritoObjectHolders.Add(renritoObjectHolder);
                }
            }
            return renritoObjectHolders;
        }

        /// <summary>
        /// Logs the count, then stores all object-to-holder mappings in one call and discards the
        /// result.
        /// </summary>
        public async Task StoreRenritoObjectHolderRelationsToRenritoObjects(List<RenritoObjectRenritoObjectHolderMapping> renritoObjectRenritoObjectHolderMappings)
        {
            Logger.Debug(DEBUG_TAG, $"Storing {renritoObjectRenritoObjectHolderMappings.Count} RenritoObjectHolderRelationsToRenritoObjects ");
            var success = await Storage.StoreRenritoObjectRenritoObjectHolderMappings(renritoObjectRenritoObjectHolderMappings);
        }

        /// <summary>
        /// Direct lookup of a Bluetooth tag by its object id.
        /// </summary>
        public Task<BluetoothTag> GetBluetoothTagByObjectId(string objectId)
        {
            return Storage.GetBluetoothTagByObjectId(objectId);
        }

        /// <summary>
        /// Walks the holder-side mappings for the client, keeps only those pointing at locks, and
        /// loads each lock. Locks the storage no longer returns are left out.
        /// </summary>
        public async Task<LockCollection> GetLocksByClientId(string clientId)
        {
            LockCollection clientLocks = new LockCollection();
            var mappings = await Storage.GetRenritoObjectRenritoObjectHolderMappingsByRenritoObjectHolder(clientId, RenritoObjectHolderType.Client);
            foreach (var mapping in mappings)
            {
                if (mapping.RenritoObjectType == RenritoObjectType.Lock)
                {
                    var tempLock = await Storage.GetLockByObjectId(mapping.RenritoObjectId);
                    if (tempLock != null)
                    {
                        clientLocks.Add(tempLock);
                    }
                }
            }
            return clientLocks;
        }

        /// <summary>
        /// Same walk as `GetLocksByClientId`, with a location as the holder.
        /// </summary>
        public async Task<LockCollection> GetLocksByLocationId(string locationId)
        {
            LockCollection locationLocks = new LockCollection();
            var mappings = await Storage.GetRenritoObjectRenritoObjectHolderMappingsByRenritoObjectHolder(locationId, RenritoObjectHolderType.Location);
            foreach (var mapping in mappings)
            {
                if (mapping.RenritoObjectType == RenritoObjectType.Lock)
                {
                    var tempLock = await Storage.GetLockByObjectId(mapping.RenritoObjectId);
                    if (tempLock != null)
                    {
                        locationLocks.Add(tempLock);
                    }
                }
            }
            return locationLocks;
        }

        /// <summary>
        /// Same walk, with a key safe as the holder.
        /// </summary>
        public async Task<LockCollection> GetLocksByKeysafeId(string keysafeId)
        {
            LockCollection keysafeLocks = new LockCollection();
            var mappings = await Storage.GetRenritoObjectRenritoObjectHolderMappingsByRenritoObjectHolder(keysafeId, RenritoObjectHolderType.KeySafe);
            foreach (var mapping in mappings)
            {
                if (mapping.RenritoObjectType == RenritoObjectType.Lock)
                {
                    var tempLock = await Storage.GetLockByObjectId(mapping.RenritoObjectId);
                    if (tempLock != null)
                    {
                        keysafeLocks.Add(tempLock);
                    }
                }
            }
            return keysafeLocks;
        }

        /// <summary>
        /// Same walk, with a medicine cabinet as the holder.
        /// </summary>
        public async Task<LockCollection> GetLocksByMedicineCabinetId(string medicineCabinetId)
        {
            LockCollection medicineCabinetLocks = new LockCollection();
            var mappings = await Storage.GetRenritoObjectRenritoObjectHolderMappingsByRenritoObjectHolder(medicineCabinetId, RenritoObjectHolderType.MedicineCabinet);
            foreach (var mapping in mappings)
            {
                if (mapping.RenritoObjectType == RenritoObjectType.Lock)
                {
                    var tempLock = await Storage.GetLockByObjectId(mapping.RenritoObjectId);
                    if (tempLock != null)
                    {
                        medicineCabinetLocks.Add(tempLock);
                    }
                }
            }
            return medicineCabinetLocks;
        }

        /// <summary>
        /// Goes the opposite direction, from one lock to its holders, and keeps only location
        /// holders. It returns a collection because a lock can map to several locations.
        /// </summary>
        public async Task<LocationCollection> GetLocationByLockId(string lockId)
        {
            LocationCollection locations = new LocationCollection();
            var mappings = await Storage.GetRenritoObjectRenritoObjectHolderMappingsByRenritoObject(lockId, RenritoObjectType.Lock);
            foreach (var mapping in mappings)
            {
                if (mapping.RenritoObjectHolderType == RenritoObjectHolderType.Location)
                {
                    var location = await Storage.GetLocationByObjectId(mapping.RenritoObjectHolderId);
                    if (location != null)
                    {
                        locations.Add(location);
                    }
                }
            }
            return locations;
        }

        /// <summary>
        /// Diffs the group's mappings like the other group updates, but only against stored
        /// mappings of the given `type`. Mappings of other types are never deleted. For stored lock
        /// mappings {L1,L2}, a stored mapping of another type X, and requested {L2,L3}: L1 is
        /// removed, L3 is added, and X is left alone.
        /// </summary>
        public async Task UpdateRenritoObjectRelationsToGroup(string groupId, List<string> renritoObjectIds, RenritoObjectType type)
        {
            var existingMappings = await Storage.GetGroupRenritoObjectMappingsByGroup(groupId);
            var currentRenritoObjectIds = new List<string>();
            List<GroupRenritoObjectMapping> deletedMappings = new List<GroupRenritoObjectMapping>();
            List<GroupRenritoObjectMapping> addedMappings = new List<GroupRenritoObjectMapping>();
            foreach (var m in existingMappings)
            {
                if (m.RenritoObjectType == type)
                {
                    if (!renritoObjectIds.Contains(m.RenritoObjectId))
                    {
                        deletedMappings.Add(m);
                    }
                    else
                    {
                        currentRenritoObjectIds.Add(m.RenritoObjectId);
                    }
                }
            }
            await Storage.RemoveGroupRenritoObjectMappings(deletedMappings);
            foreach (var renritoObjectId in renritoObjectIds)
            {
                if (!currentRenritoObjectIds.Contains(renritoObjectId))
                {
                    addedMappings.Add(new GroupRenritoObjectMapping { RenritoObjectId = renritoObjectId, RenritoObjectType = type, GroupId = groupId });
                }
            }
            await Storage.StoreGroupRenritoObjectMappings(addedMappings);
        }

        /// <summary>
        /// Returns the storage's precomputed view of per-client device counts unchanged.
        /// </summary>
        public Task<List<ClientsAmountOfDevicesView>> GetClientsAmountOfDevicesView()
        {
            return Storage.GetClientsAmountOfDevicesView();
        }

        #endregion
    }
}
