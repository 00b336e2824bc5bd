/*
 * Every method goes through the inherited storage member, and this class adds no state of its own
 * beyond the DEBUG_TAG constant. Child rows live in their own tables, linked by plain string
 * fields: schedule items by ScheduleId, access items by LockKeyId, lock parameters by FileName,
 * and firmware content by the id passed as a UUID. Removals do not cascade, so a caller that
 * deletes a parent must delete its children in a separate call. Apart from the two clear methods,
 * RemoveLockAccessSchedulesByOrganizationIds is the only method that removes both. Writes are
 * either bulk inserts with no matching, upserts by object id, or upserts and deletes by a field
 * predicate.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Model.Views;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage
{
    /// <summary>
    /// Digital-key storage layer on top of the shared assisted-living storage. Each method maps one
    /// domain model type to its SQLite row type through the inherited storage object. Most methods
    /// only log and forward to that object.
    /// </summary>
    public class SQLiteStorage : DalviDex.AssistedLiving.Storage.SQLiteStorage
    {
        /// <summary>
        /// Passed as the first argument of most log calls in this class, so their entries can be
        /// filtered apart from output logged under other tags.
        /// </summary>
        private const String DEBUG_TAG = "SQLiteStorage";
        
        /// <summary>
        /// The constructor only passes the wrapped storage to the base class and logs. IsEncrypted
        /// is read through the inherited storage member, so that member must already be usable once
        /// the base constructor returns.
        /// </summary>
        public SQLiteStorage(SharedCore.Storage.BaseSQLite.IBaseSQLiteStorage baseSQLiteStorage) : base(baseSQLiteStorage)
        {
            // The encryption flag is read from the wrapped storage object. It is logged here so
            // each log shows which mode the database was opened in.
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Creating DigitalKey storage. UseEncryption={0}", storage.IsEncrypted));
        }

        #region Global Functions

        /// <summary>
        /// Compares the schema version recorded in preferences with the version this build expects.
        /// When they differ, it records the new one. No tables are changed, cleared or migrated
        /// here, and the result is always true.
        /// </summary>
        internal async Task<bool> Initialize()
        {
            // The key, default and store name match the Set call below, so the write updates the
            // same entry this line reads. The empty default is what an entry that was never
            // written yields.
            String storageVersion = SharedCore.Device.SharedEssentials.GetPreferences.Get("StorageVersion", String.Empty, "TellaRenStorage");

            // An empty value means no version was ever recorded, for example on a first install.
            // In that case nothing is written, so the preference stays empty until some other code
            // sets it.
            if (!String.IsNullOrEmpty(storageVersion) && storageVersion != "1.23.0.1")
            {
                // Trace: a stored value equal to the build constant skips this block. Any other
                // non-empty value logs both versions and overwrites the entry, so the next start
                // reads the build constant and skips.
                SharedCore.Logging.Logger.Info(DEBUG_TAG, String.Format("Fetched DB version ({0}) is different from this build's DB version ({1})", storageVersion,
                                          "1.23.0.1"));

                // Only the version marker is updated. Data written under the older version stays
                // in the tables as it is.
                SharedCore.Device.SharedEssentials.GetPreferences.Set("StorageVersion",
                                             "1.23.0.1", "TellaRenStorage");
            }

            // The method has no asynchronous work of its own. It wraps a constant true so the
            // signature matches the other async storage calls.
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Empties every digital-key table listed below, including pending lock reports that have
        /// not been uploaded yet. Always returns true. An exception from any step stops the
        /// sequence and leaves the remaining tables untouched.
        /// </summary>
        internal async Task<bool> ClearDatabase()
        {
            // Mapping tables are cleared before the objects they point to. If the sequence is cut
            // short, no mapping is left pointing at a lock, key safe or location that is already
            // gone.
            await storage.ClearTable<Model.SQLite.SQLiteAccessItem, DigitalKey.Model.AccessItem>();
            // Holder mappings for locks and tags are cleared next, still ahead of the lock and tag
            // tables further down.
            await storage.ClearTable<Model.SQLite.SQLiteRenritoObjectRenritoObjectHolderMapping, DigitalKey.Model.RenritoObjectRenritoObjectHolderMapping>();
            // Each ClearTable call is awaited before the next starts, so tables are emptied
            // strictly one after another in this order.
            await storage.ClearTable<Model.SQLite.SQLiteGroupRenritoObjectMapping, DigitalKey.Model.GroupRenritoObjectMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteClientLocationMapping, DigitalKey.Model.ClientLocationMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteClientKeySafeMapping, DigitalKey.Model.ClientKeySafeMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteClientMedicineCabinetMapping, DigitalKey.Model.ClientMedicineCabinetMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteGroupLocationMapping, DigitalKey.Model.GroupLocationMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteGroupKeySafeMapping, DigitalKey.Model.GroupKeySafeMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteGroupMedicineCabinetMapping, DigitalKey.Model.GroupMedicineCabinetMapping>();

            // Offline passthrus and key files are cleared here. ClearCacheData clears them as
            // well.
            await storage.ClearTable<Model.SQLite.SQLiteOfflinePassthru, DigitalKey.Model.OfflinePassthru>();
            await storage.ClearTable<Model.SQLite.SQLiteKeyFile, DigitalKey.Model.KeyFile>();
            
            await storage.ClearTable<Model.SQLite.SQLiteKeySafe, DigitalKey.Model.KeySafe>();
            await storage.ClearTable<Model.SQLite.SQLiteMedicineCabinet, DigitalKey.Model.MedicineCabinet>();
            await storage.ClearTable<Model.SQLite.SQLiteBluetoothTag, DigitalKey.Model.BluetoothTag>();
            await storage.ClearTable<Model.SQLite.SQLiteLocation, DigitalKey.Model.Location>();
            // SQLiteLock is emptied before SQLiteLockKey and SQLiteLockBlacklist, even though both
            // of those rows carry a LockId. The access items that point at keys were already
            // cleared at the top.
            await storage.ClearTable<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock>();
            await storage.ClearTable<Model.SQLite.SQLiteLockKey, DigitalKey.Model.LockKey>();
            await storage.ClearTable<Model.SQLite.SQLiteLockBlacklist, DigitalKey.Model.LockBlacklist>();

            // Parameter files and lock parameters are cleared only here, not in ClearCacheData. A
            // cache clear therefore keeps them.
            await storage.ClearTable<Model.SQLite.SQLiteParameterFile, DigitalKey.Model.ParameterFile>();
            await storage.ClearTable<Model.SQLite.SQLiteLockParameter, DigitalKey.Model.LockParameter>();
            // Firmware metadata is cleared here, but SQLiteFirmwareFileContent is not in this
            // method, so downloaded content rows stay until RemoveFirmwareFileContentByUUID
            // deletes them one UUID at a time.
            await storage.ClearTable<Model.SQLite.SQLiteFirmwareFile, DigitalKey.Model.FirmwareFile>();

            // Report tables are cleared only by this method. ClearCacheData keeps them so reports
            // waiting for upload survive a cache reset.
            await storage.ClearTable<Model.SQLite.Reports.SQLiteLockReportClient, DigitalKey.Model.Reports.LockReportClient>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteArrivedLockReport, DigitalKey.Model.Reports.ArrivedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteBatteryChangeLockReport, DigitalKey.Model.Reports.BatteryChangeLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteBatteryStatusLockReport, DigitalKey.Model.Reports.BatteryStatusLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteCommunicationFailedLockReport, DigitalKey.Model.Reports.CommunicationFailedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteLockBlacklistInstalledVersionLockReport, DigitalKey.Model.Reports.LockBlacklistInstalledVersionLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteKeyFileVersionLockReport, DigitalKey.Model.Reports.KeyFileVersionLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteLockedLockReport, DigitalKey.Model.Reports.LockedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLitePassthruUsedLockReport, DigitalKey.Model.Reports.PassthruUsedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteOfflinePassthruUsedLockReport, DigitalKey.Model.Reports.OfflinePassthruUsedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteSoftwareVersionLockReport, DigitalKey.Model.Reports.SoftwareVersionLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteUnlockedLockReport, DigitalKey.Model.Reports.UnlockedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteUploadLogFileLockReport, DigitalKey.Model.Reports.UploadLogFileLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteUploadCountersLockReport, DigitalKey.Model.Reports.UploadCountersLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteUploadLockDataLockReport, DigitalKey.Model.Reports.UploadLockDataLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteUploadParametersLockReport, DigitalKey.Model.Reports.UploadParametersLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteUploadSeedsLockReport, DigitalKey.Model.Reports.UploadSeedsLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteWentLockReport, DigitalKey.Model.Reports.WentLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteIsBatteryPoweredLockReport, DigitalKey.Model.Reports.IsBatteryPoweredLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteTemperatureValueLockReport, DigitalKey.Model.Reports.TemperatureValueLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteRequiresLiftedDoorHandleBeforeLockingLockReport, DigitalKey.Model.Reports.RequiresLiftedDoorHandleBeforeLockingLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteSoftwareUpdateStartedLockReport, DigitalKey.Model.Reports.SoftwareUpdateStartedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteSoftwareUpdateEndedLockReport, DigitalKey.Model.Reports.SoftwareUpdateEndedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteSoftwareUpdateAbortedLockReport, DigitalKey.Model.Reports.SoftwareUpdateAbortedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteB3FotaFirmwareAppliedLockReport, DigitalKey.Model.Reports.B3FotaFirmwareAppliedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteB3FotaSessionEndedLockReport, DigitalKey.Model.Reports.B3FotaSessionEndedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteB3FotaSupportedLockReport, DigitalKey.Model.Reports.B3FotaSupportedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteBootloaderVersionLockReport, DigitalKey.Model.Reports.BootloaderVersionLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteMeasuringEnergyCostSupportedLockReport, DigitalKey.Model.Reports.MeasuringEnergyCostSupportedLockReport>();
            await storage.ClearTable<Model.SQLite.Reports.SQLiteBatteryResistorSupportedLockReport, DigitalKey.Model.Reports.BatteryResistorSupportedLockReport>();

            // Neither lock access schedule table appears in the list above, and neither do
            // SQLiteFirmwareFileContent and SQLiteClient, so their rows survive this call.
            // RemoveAllLockAccessSchedules, RemoveAllLockAccessScheduleItems and
            // RemoveFirmwareFileContentByUUID are the ways to drop the first three.
            return true;
        }

        /// <summary>
        /// Clears device, mapping, key and firmware metadata tables, but keeps lock reports,
        /// parameter files and lock parameters. It does not touch lock access schedules or firmware
        /// file content. Always returns true. The first failing step stops the rest.
        /// </summary>
        internal async Task<bool> ClearCacheData()
        {
            // Mappings are cleared first, so no mapping is left whose referenced device has
            // already been removed.
            await storage.ClearTable<Model.SQLite.SQLiteRenritoObjectRenritoObjectHolderMapping, DigitalKey.Model.RenritoObjectRenritoObjectHolderMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteGroupRenritoObjectMapping, DigitalKey.Model.GroupRenritoObjectMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteClientLocationMapping, DigitalKey.Model.ClientLocationMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteClientKeySafeMapping, DigitalKey.Model.ClientKeySafeMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteClientMedicineCabinetMapping, DigitalKey.Model.ClientMedicineCabinetMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteGroupLocationMapping, DigitalKey.Model.GroupLocationMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteGroupKeySafeMapping, DigitalKey.Model.GroupKeySafeMapping>();
            await storage.ClearTable<Model.SQLite.SQLiteGroupMedicineCabinetMapping, DigitalKey.Model.GroupMedicineCabinetMapping>();
            
            await storage.ClearTable<Model.SQLite.SQLiteKeySafe, DigitalKey.Model.KeySafe>();
            await storage.ClearTable<Model.SQLite.SQLiteMedicineCabinet, DigitalKey.Model.MedicineCabinet>();
            await storage.ClearTable<Model.SQLite.SQLiteBluetoothTag, DigitalKey.Model.BluetoothTag>();
            await storage.ClearTable<Model.SQLite.SQLiteLocation, DigitalKey.Model.Location>();
            // SQLiteLock is cleared after the holder tables. Its keys and blacklists are removed
            // further down in this same call.
            await storage.ClearTable<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock>();
            
            // Only firmware file metadata is cleared. Downloaded content stays in its own table
            // and is removed by RemoveFirmwareFileContentByUUID.
            await storage.ClearTable<Model.SQLite.SQLiteFirmwareFile, DigitalKey.Model.FirmwareFile>();

            // Access items reference lock keys by LockKeyId. Both tables are cleared in this same
            // call, so neither is left half populated.
            await storage.ClearTable<Model.SQLite.SQLiteAccessItem, DigitalKey.Model.AccessItem>();

            // Blacklists and lock keys are cleared after SQLiteLock. If this step or the next one
            // throws, rows keyed by a LockId remain with no lock row to match.
            await storage.ClearTable<Model.SQLite.SQLiteLockBlacklist, DigitalKey.Model.LockBlacklist>();
            await storage.ClearTable<Model.SQLite.SQLiteLockKey, DigitalKey.Model.LockKey>();
            await storage.ClearTable<Model.SQLite.SQLiteKeyFile, DigitalKey.Model.KeyFile>();
            // Offline passthrus are cleared last, so a failure in any earlier step leaves them in
            // place.
            await storage.ClearTable<Model.SQLite.SQLiteOfflinePassthru, DigitalKey.Model.OfflinePassthru>();

            // Unlike ClearDatabase, this method does not touch the client links of lock reports,
            // so they stay matched to the reports it keeps.
            return true;
        }

        #endregion

        #region Client

        /// <summary>
        /// Hides the base member with the same signature and forwards to it. Callers holding this
        /// type reach the base lookup through this internal entry point.
        /// </summary>
        internal new async Task<Client> GetClientByObjectId(String id)
        {
            // The base. prefix is required. Without it the call would bind to this hiding method
            // itself and recurse until the stack overflows.
            return await base.GetClientByObjectId(id);
        }

        #endregion

        #region LockAccessSchedule

        /// <summary>
        /// Inserts all schedules in one bulk call. The collection must not be null, because Count
        /// is read for the log line before the insert.
        /// </summary>
        internal async Task<Boolean> StoreLockAccessSchedules(DigitalKey.Model.LockAccessScheduleCollection lockAccessSchedules)
        {
            // Count is only logged. An empty collection still reaches BulkInsertObjects.
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing lockAccessSchedules (count: {0})", lockAccessSchedules.Count));
            // Nothing is looked up before the insert. Reloading the same schedules therefore
            // depends on RemoveAllLockAccessSchedules or
            // RemoveLockAccessSchedulesByOrganizationIds having emptied the table first.
            await storage.BulkInsertObjects<Model.SQLite.SQLiteLockAccessSchedule, DigitalKey.Model.LockAccessSchedule>(lockAccessSchedules);
            return true;
        }

        /// <summary>
        /// Returns every schedule whose OrganizationId matches exactly. A null id only matches rows
        /// whose OrganizationId is null.
        /// </summary>
        internal async Task<DigitalKey.Model.LockAccessScheduleCollection> GetLockAccessesSchedulesByOrganizationId(String organizationId)
        {
            // The items of each returned schedule are fetched separately with
            // GetLockAccessScheduleItemsByScheduleId. RemoveLockAccessSchedulesByOrganizationIds
            // shows that ScheduleId holds the schedule's ObjectId.
            DigitalKey.Model.LockAccessScheduleCollection lockAccessSchedules =  await storage
                                                                              .FindAndExtractObjects<Model.SQLite.SQLiteLockAccessSchedule, DigitalKey.Model.LockAccessSchedule, DigitalKey.Model.LockAccessScheduleCollection>(x => x.OrganizationId == organizationId);
            return lockAccessSchedules;
        }

        #endregion

        #region LockAccessScheduleItem

        /// <summary>
        /// Bulk inserts schedule items. Count is read first, so a null collection throws before
        /// anything is written.
        /// </summary>
        internal async Task<Boolean> StoreLockAccessScheduleItems(DigitalKey.Model.LockAccessScheduleItemCollection lockAccessScheduleItems)
        {
            // Items are inserted without checking that a schedule with their ScheduleId exists.
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing lockAccessScheduleItems (count: {0})", lockAccessScheduleItems.Count));
            await storage.BulkInsertObjects<Model.SQLite.SQLiteLockAccessScheduleItem, DigitalKey.Model.LockAccessScheduleItem>(lockAccessScheduleItems);
            return true;
        }

        /// <summary>
        /// Items are linked to their schedule only through ScheduleId. RemoveAllLockAccessSchedules
        /// leaves items in place, so call RemoveAllLockAccessScheduleItems as well to drop both.
        /// </summary>
        internal async Task<DigitalKey.Model.LockAccessScheduleItemCollection> GetLockAccessScheduleItemsByScheduleId(String scheduleId)
        {
            // An unknown id matches no rows. Items whose schedule was cleared by
            // RemoveAllLockAccessSchedules still match their old id, because nothing removed them.
            DigitalKey.Model.LockAccessScheduleItemCollection lockAccessScheduleItems = await storage
                                                                                          .FindAndExtractObjects<Model.SQLite.SQLiteLockAccessScheduleItem, DigitalKey.Model.LockAccessScheduleItem, DigitalKey.Model.LockAccessScheduleItemCollection>(x => x.ScheduleId == scheduleId);
            return lockAccessScheduleItems;
        }

        /// <summary>
        /// Clears the whole schedule table regardless of organization.
        /// </summary>
        internal async Task RemoveAllLockAccessSchedules()
        {
            // ClearDatabase and ClearCacheData do not touch this table, so this is the only method
            // here that empties it completely.
            await storage.ClearTable<Model.SQLite.SQLiteLockAccessSchedule, DigitalKey.Model.LockAccessSchedule>();
        }

        /// <summary>
        /// Clears every schedule item, including items of schedules that still exist.
        /// </summary>
        internal async Task RemoveAllLockAccessScheduleItems()
        {
            // This is also the only full clear for schedule items. Calling it alone leaves every
            // schedule without its time windows.
            await storage.ClearTable<Model.SQLite.SQLiteLockAccessScheduleItem, DigitalKey.Model.LockAccessScheduleItem>();
        }

        /// <summary>
        /// Removes the schedules of the given organizations and the items of those schedules.
        /// </summary>
        internal async Task RemoveLockAccessSchedulesByOrganizationIds(List<String> organizationIds)
        {
            // Schedules go first because the item filter needs their ids. FindAndRemoveObjects
            // returns the deleted rows, and their ObjectId values become the list that the second
            // delete matches against.
            var removedSchedules = await storage.FindAndRemoveObjects<Model.SQLite.SQLiteLockAccessSchedule, DigitalKey.Model.LockAccessSchedule>(x => organizationIds.Contains(x.OrganizationId));
            // Example: organization ids A and B remove schedule S1 of A and S2 of B, so
            // scheduleIds holds the ids of S1 and S2. Items of S3, which belongs to organization
            // C, are kept. An empty organization list removes no schedules and therefore no items.
            var scheduleIds = removedSchedules.ConvertAll(x => x.ObjectId);
            // This second delete is a separate call. If it throws, the schedules are already gone
            // while their items remain.
            await storage.FindAndRemoveObjects<Model.SQLite.SQLiteLockAccessScheduleItem, DigitalKey.Model.LockAccessScheduleItem>(x => scheduleIds.Contains(x.ScheduleId));
        }
        #endregion

        #region BluetoothTags

        /// <summary>
        /// Bulk inserts tags. Count is read for logging, so the collection must not be null.
        /// </summary>
        internal async Task<Boolean> StoreBluetoothTags(DigitalKey.Model.BluetoothTagCollection bluetoothTags)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing BluetoothTags (count: {0})", bluetoothTags.Count));
            // Tags are inserted as given, with no check on DeviceAddress or SerialNumber, the
            // fields the lookups below search. A repeated address leaves several rows for
            // FindAndExtractObject to choose from.
            await storage.BulkInsertObjects<Model.SQLite.SQLiteBluetoothTag, DigitalKey.Model.BluetoothTag>(bluetoothTags);
            return true;
        }

        /// <summary>
        /// Returns a single tag even if several rows share this ClientId. Which row comes back is
        /// decided by the underlying FindAndExtractObject.
        /// </summary>
        internal async Task<DigitalKey.Model.BluetoothTag> GetBluetoothTagForClient(String clientId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting BluetoothTag for Client " + clientId);
            // GetClientsAmountOfDevicesView also groups tags by this column. A tag stored under
            // another ClientId therefore counts for that other client.
            DigitalKey.Model.BluetoothTag bluetoothTag = await storage.FindAndExtractObject<Model.SQLite.SQLiteBluetoothTag, DigitalKey.Model.BluetoothTag>(map => map.ClientId == clientId);
            return bluetoothTag;
        }

        /// <summary>
        /// Matches ObjectId through a predicate, while GetLockByObjectId and the other id lookups
        /// pass the bare id to the id overload.
        /// </summary>
        internal async Task<DigitalKey.Model.BluetoothTag> GetBluetoothTagByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting BluetoothTag by objectId " + id);
            DigitalKey.Model.BluetoothTag bluetoothTag = await storage.FindAndExtractObject<Model.SQLite.SQLiteBluetoothTag, DigitalKey.Model.BluetoothTag>(map => map.ObjectId == id);
            return bluetoothTag;
        }

        /// <summary>
        /// Matches DeviceAddress by exact string equality, so a different letter case or separator
        /// format will not match.
        /// </summary>
        internal async Task<DigitalKey.Model.BluetoothTag> GetBluetoothTagByDeviceAddress(String deviceAddress)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting BluetoothTag by Device address " + deviceAddress);
            DigitalKey.Model.BluetoothTag bluetoothTag = await storage.FindAndExtractObject<Model.SQLite.SQLiteBluetoothTag, DigitalKey.Model.BluetoothTag>(map => map.DeviceAddress == deviceAddress);
            return bluetoothTag;
        }

        /// <summary>
        /// SerialNumber is also the value counted per client in GetClientsAmountOfDevicesView,
        /// where tags sharing a serial number are counted once.
        /// </summary>
        internal async Task<DigitalKey.Model.BluetoothTag> GetBluetoothTagBySerialnumber(String serialnumber)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting BluetoothTag by serialnumber " + serialnumber);
            DigitalKey.Model.BluetoothTag bluetoothTag = await storage.FindAndExtractObject<Model.SQLite.SQLiteBluetoothTag, DigitalKey.Model.BluetoothTag>(map => map.SerialNumber == serialnumber);
            return bluetoothTag;
        }
        #endregion

        #region AccessItem

        /// <summary>
        /// Access items belong to a lock key through LockKeyId. All items for that key are
        /// returned.
        /// </summary>
        internal async Task<DigitalKey.Model.AccessItemCollection> GetAccessItemsForLockKeyId(String lockKeyId)
        {
            // This lookup writes no log line, unlike the store and remove calls for access items.
            // It returns every row with this LockKeyId.
            DigitalKey.Model.AccessItemCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteAccessItem, DigitalKey.Model.AccessItem, DigitalKey.Model.AccessItemCollection>(u => u.LockKeyId == lockKeyId);
            return objects;
        }

        /// <summary>
        /// Upserts by the pair LockKeyId and AccessItemIndex, not by object id. Storing an item
        /// with the same key and index replaces the existing row. Example: key K with index 3
        /// stored twice leaves one row.
        /// </summary>
        internal async Task<Boolean> StoreAccessItem(DigitalKey.Model.AccessItem accessItemObject)
        {
            // String concatenation calls ToString on the item, so the log shows whatever that
            // method returns. A null item logs only the prefix, because concatenating null adds
            // nothing.
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing access item " + accessItemObject);
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteAccessItem, DigitalKey.Model.AccessItem>(accessItemObject, u => u.LockKeyId == accessItemObject.LockKeyId && u.AccessItemIndex == accessItemObject.AccessItemIndex);
            return true;
        }

        /// <summary>
        /// Plain bulk insert, unlike StoreAccessItem, with no match on LockKeyId and
        /// AccessItemIndex. Callers usually run RemoveAllAccessItemsForLockKeyId first when the
        /// whole set for a key is replaced.
        /// </summary>
        internal async Task<Boolean> StoreAccessItems(List<DigitalKey.Model.AccessItem> accessItemObjects)
        {
            // Count is read here, so a null list throws before anything is written.
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing access items (count: " + accessItemObjects.Count + ")");
            await storage.BulkInsertObjects<Model.SQLite.SQLiteAccessItem, DigitalKey.Model.AccessItem>(accessItemObjects);
            return true;
        }

        /// <summary>
        /// Returns how many rows were deleted, so 0 means the key had no access items.
        /// </summary>
        internal async Task<int> RemoveAllAccessItemsForLockKeyId(String lockKeyId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing all access items for key " + lockKeyId);
            // FindAndRemoveObjects returns the deleted rows themselves. Only their number is
            // passed on, so a caller cannot tell which indexes were removed.
            List<Model.SQLite.SQLiteAccessItem> deletedObjects = await storage.FindAndRemoveObjects<Model.SQLite.SQLiteAccessItem, DigitalKey.Model.AccessItem>(u => u.LockKeyId == lockKeyId);
            return deletedObjects.Count;
        }

        #endregion

        #region LockKey

        /// <summary>
        /// A null predicate selects every row of the table.
        /// </summary>
        internal async Task<DigitalKey.Model.LockKeyCollection> GetAllLockKeys()
        {
            DigitalKey.Model.LockKeyCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteLockKey, DigitalKey.Model.LockKey, DigitalKey.Model.LockKeyCollection>(null);
            return objects;
        }

        /// <summary>
        /// Bulk insert. The list must not be null, because Count is logged first.
        /// </summary>
        internal async Task<Boolean> StoreLockKeys(List<DigitalKey.Model.LockKey> lockKeyObjects)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing lock keys (count: " + lockKeyObjects.Count + ")");
            // The bulk path does no matching on the key. StoreLockKey below is the per-key upsert.
            await storage.BulkInsertObjects<Model.SQLite.SQLiteLockKey, DigitalKey.Model.LockKey>(lockKeyObjects);
            return true;
        }

        /// <summary>
        /// Upsert keyed on the object's own id, through the overload without a predicate.
        /// </summary>
        internal async Task<Boolean> StoreLockKey(DigitalKey.Model.LockKey lockKeyObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing lock key " + lockKeyObject);
            // Access items of the key are not written here. They go through StoreAccessItem or
            // StoreAccessItems with a LockKeyId.
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteLockKey, DigitalKey.Model.LockKey>(lockKeyObject);
            return true;
        }

        /// <summary>
        /// Returns true only if a row with this id existed and was removed. Access items that
        /// referenced the key are not removed here.
        /// </summary>
        internal async Task<Boolean> RemoveLockKeyByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing lock key for id " + id);
            // The id overload returns the deleted row, or null when nothing matched. The
            // comparison below turns that into the result.
            Model.SQLite.SQLiteLockKey deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteLockKey, DigitalKey.Model.LockKey>(id);
            return deletedObject != null;
        }

        /// <summary>
        /// Matches on LockId, so all keys of one lock are returned together.
        /// </summary>
        internal async Task<DigitalKey.Model.LockKeyCollection> GetLockKeysForLockId(String id)
        {
            // The parameter is named id but is compared with LockId, not ObjectId.
            DigitalKey.Model.LockKeyCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteLockKey, DigitalKey.Model.LockKey, DigitalKey.Model.LockKeyCollection>(u => u.LockId == id);
            return objects;
        }

        #endregion

        #region Location

        /// <summary>
        /// An id lookup that is used directly and also by GetRenritoObjectHolder for holders of
        /// type Location.
        /// </summary>
        internal async Task<DigitalKey.Model.Location> GetLocationByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting location for id " + id);
            DigitalKey.Model.Location locationObject = await storage.FindAndExtractObject<Model.SQLite.SQLiteLocation, DigitalKey.Model.Location>(id);
            return locationObject;
        }

        /// <summary>
        /// Upsert keyed on the object id.
        /// </summary>
        internal async Task<Boolean> StoreLocation(DigitalKey.Model.Location locationObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing location " + locationObject);
            // A single-object upsert. StoreLocations below is the bulk counterpart, which does no
            // matching.
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteLocation, DigitalKey.Model.Location>(locationObject);
            return true;
        }

        /// <summary>
        /// Bulk insert of locations. Count is logged first, so the list must not be null.
        /// </summary>
        internal async Task<Boolean> StoreLocations(List<DigitalKey.Model.Location> locations)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing locations (count: " + locations.Count + ")");
            await storage.BulkInsertObjects<Model.SQLite.SQLiteLocation, DigitalKey.Model.Location>(locations);
            return true;
        }

        #endregion

        #region KeyFile

        /// <summary>
        /// A plain id lookup in SQLiteKeyFile. ClearDatabase and ClearCacheData both empty this
        /// table.
        /// </summary>
        internal async Task<DigitalKey.Model.KeyFile> GetKeyFileByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting keyfile for id " + id);
            DigitalKey.Model.KeyFile keyfileObject = await storage.FindAndExtractObject<Model.SQLite.SQLiteKeyFile, DigitalKey.Model.KeyFile>(id);
            return keyfileObject;
        }

        /// <summary>
        /// Upsert keyed on the object id. The parameter name starts with a capital letter but is an
        /// ordinary parameter.
        /// </summary>
        internal async Task<Boolean> StoreKeyFile(DigitalKey.Model.KeyFile KeyFileObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing keyfile " + KeyFileObject);
            // Goes through the overload without a predicate, like StoreLock and StoreLocation.
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteKeyFile, DigitalKey.Model.KeyFile>(KeyFileObject);
            return true;
        }

        /// <summary>
        /// Bulk insert with no matching. Count is logged first, so a null list throws before the
        /// insert.
        /// </summary>
        internal async Task<Boolean> StoreKeyFiles(List<DigitalKey.Model.KeyFile> Objects)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing keyfiles (count: " + Objects.Count + ")");
            await storage.BulkInsertObjects<Model.SQLite.SQLiteKeyFile, DigitalKey.Model.KeyFile>(Objects);
            return true;
        }

        /// <summary>
        /// Returns false when no key file with this id was stored.
        /// </summary>
        internal async Task<Boolean> RemoveKeyFileByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing keyfile for id " + id);
            Model.SQLite.SQLiteKeyFile deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteKeyFile, DigitalKey.Model.KeyFile>(id);
            return deletedObject != null;
        }

        #endregion

        #region OfflinePassthru

        /// <summary>
        /// Returns the stored offline passthru with this object id, looked up by id.
        /// </summary>
        internal async Task<DigitalKey.Model.OfflinePassthru> GetOfflinePassthruByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting offline passthru for id " + id);
            // Looks up by ObjectId only. No method here searches the LockId column, so callers
            // need the passthru's own id.
            DigitalKey.Model.OfflinePassthru object2 = await storage.FindAndExtractObject<Model.SQLite.SQLiteOfflinePassthru, DigitalKey.Model.OfflinePassthru>(id);
            return object2;
        }

        /// <summary>
        /// Bulk insert with no upsert. The list must not be null.
        /// </summary>
        internal async Task<Boolean> StoreOfflinePassthrus(List<DigitalKey.Model.OfflinePassthru> Objects)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing offline passthrus (count: " + Objects.Count + ")");
            // Offline passthrus have no single-object store or remove here. Only this bulk insert
            // and the two clear methods change the table.
            await storage.BulkInsertObjects<Model.SQLite.SQLiteOfflinePassthru, DigitalKey.Model.OfflinePassthru>(Objects);
            return true;
        }

        #endregion

        #region KeySafes

        /// <summary>
        /// Key safes are stored in bulk only. This lookup is by object id.
        /// </summary>
        internal async Task<DigitalKey.Model.KeySafe> GetKeySafeByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting keysafe for id " + id);
            // Also reached from GetRenritoObjectHolder for holders of type KeySafe.
            DigitalKey.Model.KeySafe keysafeObject = await storage.FindAndExtractObject<Model.SQLite.SQLiteKeySafe, DigitalKey.Model.KeySafe>(id);
            return keysafeObject;
        }

        /// <summary>
        /// The only write path for key safes here. With no per-object upsert or remove, changes
        /// come from clearing the table and inserting again.
        /// </summary>
        internal async Task<Boolean> StoreKeySafes(List<DigitalKey.Model.KeySafe> keySafes)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing keySafes (count: " + keySafes.Count + ")");
            await storage.BulkInsertObjects<Model.SQLite.SQLiteKeySafe, DigitalKey.Model.KeySafe>(keySafes);
            return true;
        }

        #endregion

        #region Medic Cabinets

        /// <summary>
        /// Medicine cabinets are stored in bulk only. This lookup is by object id.
        /// </summary>
        internal async Task<DigitalKey.Model.MedicineCabinet> GetMedicineCabinetByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting MedicineCabinet for id " + id);
            // Also reached from GetRenritoObjectHolder for the MedicineCabinet holder type.
            DigitalKey.Model.MedicineCabinet medicineCabinetObject = await storage.FindAndExtractObject<Model.SQLite.SQLiteMedicineCabinet, DigitalKey.Model.MedicineCabinet>(id);
            return medicineCabinetObject;
        }

        /// <summary>
        /// The only write path for cabinets: a bulk insert, with the list's Count logged first.
        /// </summary>
        internal async Task<Boolean> StoreMedicineCabinets(List<DigitalKey.Model.MedicineCabinet> medicineCabinets)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing medicineCabinets (count: " + medicineCabinets.Count + ")");
            await storage.BulkInsertObjects<Model.SQLite.SQLiteMedicineCabinet, DigitalKey.Model.MedicineCabinet>(medicineCabinets);
            return true;
        }

        #endregion

        #region Locks

        /// <summary>
        /// An id lookup. The device address and serial number lookups below use predicates instead.
        /// </summary>
        internal async Task<DigitalKey.Model.Lock> GetLockByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting lock for id " + id);
            DigitalKey.Model.Lock lockObject = await storage.FindAndExtractObject<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock>(id);
            return lockObject;
        }

        /// <summary>
        /// Exact string match on DeviceAddress. If several locks share an address, one of them is
        /// returned.
        /// </summary>
        internal async Task<DigitalKey.Model.Lock> GetLockByDeviceAddress(String deviceAddress)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting lock for deviceAddress " + deviceAddress);
            DigitalKey.Model.Lock lockObject = await storage.FindAndExtractObject<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock>(u => u.DeviceAddress == deviceAddress);
            return lockObject;
        }

        /// <summary>
        /// An exact match on SerialNumber. If several locks share one, FindAndExtractObject decides
        /// which one is returned.
        /// </summary>
        internal async Task<DigitalKey.Model.Lock> GetLockBySerialNumber(String serialNumber)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting lock for serialNumber " + serialNumber);
            DigitalKey.Model.Lock lockObject = await storage.FindAndExtractObject<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock>(u => u.SerialNumber == serialNumber);
            return lockObject;
        }

        /// <summary>
        /// A null predicate returns every stored lock, whatever its Disconnected flag.
        /// </summary>
        internal async Task<DigitalKey.Model.LockCollection> GetAllLocks()
        {
            DigitalKey.Model.LockCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock, DigitalKey.Model.LockCollection>(null);
            return objects;
        }

        /// <summary>
        /// Selects only rows whose Disconnected flag is true.
        /// </summary>
        internal async Task<DigitalKey.Model.LockCollection> GetAllDisconnectedLocks()
        {
            DigitalKey.Model.LockCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock, DigitalKey.Model.LockCollection>(u => u.Disconnected == true);
            return objects;
        }

        /// <summary>
        /// Uses &gt;=, so the result depends on the numeric order of the BatteryStatus enum. Every
        /// lock whose last known status is at the given level or later in that order is returned,
        /// not only exact matches. Reordering the enum changes this result.
        /// </summary>
        internal async Task<DigitalKey.Model.LockCollection> GetLocksWithBatteryStatus(DigitalKey.Model.BatteryStatus batteryStatus)
        {
            // Example: if the enum declares members in the order A, B, C and B is passed, locks
            // whose status is B or C come back and locks at A do not.
            DigitalKey.Model.LockCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock, DigitalKey.Model.LockCollection>(l => l.LastKnownBatteryStatus >= batteryStatus);
            return objects;
        }

        /// <summary>
        /// Upsert keyed on the object id. Use it for single changes, such as updating the last
        /// known battery status.
        /// </summary>
        internal async Task<Boolean> StoreLock(DigitalKey.Model.Lock lockObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing lock " + lockObject);
            // Keys, blacklists and holder mappings of the lock are not written by this call.
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock>(lockObject);
            return true;
        }

        /// <summary>
        /// Bulk insert with no match on existing rows.
        /// </summary>
        internal async Task<Boolean> StoreLocks(List<DigitalKey.Model.Lock> lockObjects)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing locks (count: " + lockObjects.Count + ")");
            // Count is logged first, so a null list throws before the insert.
            await storage.BulkInsertObjects<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock>(lockObjects);
            return true;
        }

        /// <summary>
        /// Returns true only if a lock row was actually deleted. Keys, blacklists and mappings for
        /// the lock stay in their tables.
        /// </summary>
        internal async Task<Boolean> RemoveLockByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing lock for id " + id);
            Model.SQLite.SQLiteLock deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteLock, DigitalKey.Model.Lock>(id);
            return deletedObject != null;
        }

        #endregion

        #region ParameterFiles

        /// <summary>
        /// An id lookup in SQLiteParameterFile. Its parameters are fetched separately by their
        /// FileName string through GetLockParameters.
        /// </summary>
        internal async Task<DigitalKey.Model.ParameterFile> GetParameterFileByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting parameter file " + id);
            DigitalKey.Model.ParameterFile object2 = await storage.FindAndExtractObject<Model.SQLite.SQLiteParameterFile, DigitalKey.Model.ParameterFile>(id);
            return object2;
        }

        /// <summary>
        /// Upsert keyed on the object id.
        /// </summary>
        internal async Task<Boolean> StoreParameterFile(DigitalKey.Model.ParameterFile Object)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing parameter file" + Object);
            // Writes the file row only. Parameter rows are stored with StoreLockParameters.
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteParameterFile, DigitalKey.Model.ParameterFile>(Object);
            return true;
        }

        /// <summary>
        /// Always returns true, whether or not a parameter file with this id existed. The lock
        /// parameters for the file are removed separately through RemoveAllLockParameter.
        /// </summary>
        internal async Task<Boolean> RemoveParameterFileById(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing parameter file" + id);
            await storage.FindAndRemoveObject<Model.SQLite.SQLiteParameterFile, DigitalKey.Model.ParameterFile>(id);
            return true;
        }

        #endregion

        #region LockParameter

        /// <summary>
        /// Lock parameters are grouped by FileName, not by the parameter file's object id.
        /// </summary>
        internal async Task<DigitalKey.Model.LockParameterCollection> GetLockParameters(String parameterFile)
        {
            // parameterFile is compared with FileName by exact string equality, so parameters
            // stored under any other spelling are not returned.
            DigitalKey.Model.LockParameterCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteLockParameter, DigitalKey.Model.LockParameter, DigitalKey.Model.LockParameterCollection>(u => u.FileName == parameterFile);
            return objects;
        }

        /// <summary>
        /// Bulk insert with no match on FileName or Key. RemoveAllLockParameter is the method here
        /// that empties a file's set before a reload.
        /// </summary>
        internal async Task<Boolean> StoreLockParameters(List<DigitalKey.Model.LockParameter> Objects)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing lock parameters (count: " + Objects.Count + ")");
            await storage.BulkInsertObjects<Model.SQLite.SQLiteLockParameter, DigitalKey.Model.LockParameter>(Objects);
            return true;
        }

        /// <summary>
        /// Returns the number of parameter rows deleted for this file name. 0 means none were
        /// stored.
        /// </summary>
        internal async Task<int> RemoveAllLockParameter(String parameterFile)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing all lock parameters for " + parameterFile);
            // The deleted rows come back from FindAndRemoveObjects and are only counted here.
            List<Model.SQLite.SQLiteLockParameter> deletedObjects = await storage.FindAndRemoveObjects<Model.SQLite.SQLiteLockParameter, DigitalKey.Model.LockParameter>(u => u.FileName == parameterFile);
            return deletedObjects.Count;
        }

        #endregion

        #region LockBlacklists

        /// <summary>
        /// Returns all blacklist entries for one lock, matched on LockId.
        /// </summary>
        internal async Task<DigitalKey.Model.LockBlacklistCollection> GetLockBlacklistsForLockId(String id)
        {
            DigitalKey.Model.LockBlacklistCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteLockBlacklist, DigitalKey.Model.LockBlacklist, DigitalKey.Model.LockBlacklistCollection>(u => u.LockId == id);
            return objects;
        }

        /// <summary>
        /// Upsert keyed on the object id.
        /// </summary>
        internal async Task<Boolean> StoreLockBlacklist(DigitalKey.Model.LockBlacklist lockBlacklistObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing lock blacklist " + lockBlacklistObject);
            // A single upsert through the overload without a predicate. Content and Version are
            // written as given, with no check against the stored Version.
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteLockBlacklist, DigitalKey.Model.LockBlacklist>(lockBlacklistObject);
            return true;
        }

        /// <summary>
        /// Bulk insert. The list must not be null.
        /// </summary>
        internal async Task<Boolean> StoreLockBlacklists(List<DigitalKey.Model.LockBlacklist> lockBlacklistObjects)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing lock blacklists (count: " + lockBlacklistObjects.Count + ")");
            await storage.BulkInsertObjects<Model.SQLite.SQLiteLockBlacklist, DigitalKey.Model.LockBlacklist>(lockBlacklistObjects);
            return true;
        }

        #endregion

        #region FirmwareFile

        /// <summary>
        /// Returns metadata for every stored firmware file. Content lives in a separate table and
        /// is not loaded here.
        /// </summary>
        internal async Task<DigitalKey.Model.FirmwareFileCollection> GetAllFirmwareFiles()
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Getting all FirmwareFiles");
            // Files whose content was removed with RemoveFirmwareFileContentByUUID still appear
            // here until RemoveFirmwareFileByUUID removes their metadata.
            DigitalKey.Model.FirmwareFileCollection object2 = await storage
                                                          .FindAndExtractObjects<Model.SQLite.SQLiteFirmwareFile, DigitalKey.Model.FirmwareFile, DigitalKey.Model.FirmwareFileCollection>(null);
            return object2;

        }

        /// <summary>
        /// Looks up the file by the id overload, passing the UUID. This relies on the UUID being
        /// the row's key.
        /// </summary>
        internal async Task<DigitalKey.Model.FirmwareFile> GetFirmwareFileByUUID(String fileUUID)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Getting FirmwareFile with UUID: {0}", fileUUID));
            DigitalKey.Model.FirmwareFile file = await storage
                                              .FindAndExtractObject<Model.SQLite.SQLiteFirmwareFile, DigitalKey.Model.FirmwareFile>(fileUUID);
            return file;
        }

        /// <summary>
        /// Deletes by matching the UUID column through a predicate, unlike the Get method, which
        /// looks up by id. The matching content row is removed separately.
        /// </summary>
        internal async Task RemoveFirmwareFileByUUID(string fileUUID)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing FirmareFile with UUID: {0}", fileUUID));
            // The removed row is discarded and the method returns no bool, so a caller cannot see
            // whether a UUID matched anything.
            await storage.FindAndRemoveObject<Model.SQLite.SQLiteFirmwareFile, DigitalKey.Model.FirmwareFile>(file => file.UUID == fileUUID);
        }

        /// <summary>
        /// Stores firmware metadata only. HasDownloadedContent is logged so the log shows whether
        /// content was expected to be present.
        /// </summary>
        internal async Task StoreFirmwareFile(DigitalKey.Model.FirmwareFile firmwareFile)
        {
            // firmwareFile.UUID is read here, so a null argument throws before the upsert.
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing FirmareFile with UUID: {0} Has content: {1}", firmwareFile.UUID, firmwareFile.HasDownloadedContent));
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteFirmwareFile, DigitalKey.Model.FirmwareFile>(firmwareFile);
        }

        /// <summary>
        /// Content is stored in its own table, keyed by the content's ObjectId. This is the same
        /// UUID used for the firmware file, as the log line shows.
        /// </summary>
        internal async Task StoreFirmwareFileContent(DigitalKey.Model.FirmwareFileContent firmwareFileContent)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing FirmareFile Content with UUID: {0}", firmwareFileContent.ObjectId));
            // firmwareFileContent.ObjectId is read for the log, so a null argument throws first.
            // The metadata row is not written or changed here.
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteFirmwareFileContent, DigitalKey.Model.FirmwareFileContent>(firmwareFileContent);
        }

        /// <summary>
        /// Loads the content row through the id overload with the UUID. GetAllFirmwareFiles and
        /// GetFirmwareFileByUUID never read this table.
        /// </summary>
        internal async Task<DigitalKey.Model.FirmwareFileContent> GetFirmwareFileContentByUUID(String fileUUID)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Getting FirmwareFile Content with UUID: {0}", fileUUID));
            DigitalKey.Model.FirmwareFileContent file = await storage
                                                     .FindAndExtractObject<Model.SQLite.SQLiteFirmwareFileContent, DigitalKey.Model.FirmwareFileContent>(fileUUID);
            return file;
        }

        /// <summary>
        /// Returns the storage task without awaiting it. The log line runs as soon as the method is
        /// called, before the delete completes. Exceptions surface only when the caller awaits the
        /// returned task.
        /// </summary>
        internal Task RemoveFirmwareFileContentByUUID(string fileUUID)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing FirmwareFile Content with UUID: {0}", fileUUID));
            // Passes fileUUID to the same id overload that GetFirmwareFileContentByUUID reads
            // with, so a UUID that finds content there is the one removed here.
            return storage.FindAndRemoveObject<Model.SQLite.SQLiteFirmwareFileContent, DigitalKey.Model.FirmwareFileContent>(fileUUID);
        }

        #endregion

        #region LockReportClients

        /// <summary>
        /// Clients linked to a report are found by LockReportId.
        /// </summary>
        internal async Task<DigitalKey.Model.Reports.LockReportClientCollection> GetLockReportClientsForReport(String reportId)
        {
            // No log line here. Every link row whose LockReportId equals reportId is returned.
            DigitalKey.Model.Reports.LockReportClientCollection objects = await storage.FindAndExtractObjects<Model.SQLite.Reports.SQLiteLockReportClient, DigitalKey.Model.Reports.LockReportClient, DigitalKey.Model.Reports.LockReportClientCollection>(u => u.LockReportId == reportId);
            return objects;
        }

        /// <summary>
        /// Passes a null match predicate to the upsert overload. Any matching is then left to the
        /// storage object's default for that overload.
        /// </summary>
        internal async Task<bool> StoreLockReportClient(DigitalKey.Model.Reports.LockReportClient lockReportClient)
        {
            // The result is true once the call completes. It does not tell whether a row was
            // inserted or updated.
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteLockReportClient, DigitalKey.Model.Reports.LockReportClient>(lockReportClient, null);
            return true;
        }

        /// <summary>
        /// Returns how many client links were deleted for the report. 0 means none existed.
        /// </summary>
        internal async Task<int> RemoveAllLockReportClientsForReportId(String reportId)
        {
            // Counts the deleted link rows. The report itself is untouched and must be removed
            // with its own Remove method.
            List<Model.SQLite.Reports.SQLiteLockReportClient> deletedObjects = await storage.FindAndRemoveObjects<Model.SQLite.Reports.SQLiteLockReportClient, DigitalKey.Model.Reports.LockReportClient>(u => u.LockReportId == reportId);
            return deletedObjects.Count;
        }

        #endregion

        #region ArrivedLockReport

        /// <summary>
        /// Every report type below follows the same pattern. Get returns the report by object id,
        /// or null if none is found. Store upserts by object id. Remove returns true only if a row
        /// was deleted.
        /// </summary>
        internal async Task<ArrivedLockReport> GetArrivedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching arrived lock report " + id);
            // Only the SQLiteArrivedLockReport table is searched. The same id in another report
            // table is not found here.
            ArrivedLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteArrivedLockReport, ArrivedLockReport>(id);
            return object2;
        }

        /// <summary>
        /// Upsert by object id, so storing the same report again replaces the pending row instead
        /// of adding a duplicate.
        /// </summary>
        internal async Task<bool> StoreArrivedLockReport(ArrivedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing arrived lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteArrivedLockReport, ArrivedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Usually called once the report has been handled, so it is no longer returned by the
        /// unsynchronized query.
        /// </summary>
        internal async Task<bool> RemoveArrivedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing arrived lock report for id " + id);
            // The deleted row is returned and only tested for null.
            Model.SQLite.Reports.SQLiteArrivedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteArrivedLockReport, ArrivedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region BatteryChangeLockReport

        /// <summary>
        /// Reads SQLiteBatteryChangeLockReport by id. Each report type keeps its own table, so an
        /// id is looked up only in the table of the method called.
        /// </summary>
        internal async Task<BatteryChangeLockReport> GetBatteryChangeLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching battery changed lock report " + id);
            BatteryChangeLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteBatteryChangeLockReport, BatteryChangeLockReport>(id);
            return object2;
        }

        /// <summary>
        /// The report is logged through string concatenation, which calls its ToString. A null
        /// report logs only the prefix and still reaches the upsert.
        /// </summary>
        internal async Task<bool> StoreBatteryChangeLockReport(BatteryChangeLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing battery change lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteBatteryChangeLockReport, BatteryChangeLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// True only when the remove returned a row. An id that belongs to a different report type
        /// returns false.
        /// </summary>
        internal async Task<bool> RemoveBatteryChangeLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing battery change lock report for id " + id);
            Model.SQLite.Reports.SQLiteBatteryChangeLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteBatteryChangeLockReport, BatteryChangeLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region BatteryStatusReport

        /// <summary>
        /// An id lookup against SQLiteBatteryStatusLockReport, whose pending rows are listed by
        /// GetAllUnsynchronizedBatteryStatusLockReports.
        /// </summary>
        internal async Task<BatteryStatusLockReport> GetBatteryStatusLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching batter status lock report " + id);
            BatteryStatusLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteBatteryStatusLockReport, BatteryStatusLockReport>(id);
            return object2;
        }

        /// <summary>
        /// An upsert through the overload without a predicate, so storing a report after its
        /// removal inserts the row again.
        /// </summary>
        internal async Task<bool> StoreBatteryStatusLockReport(BatteryStatusLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing battery status lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteBatteryStatusLockReport, BatteryStatusLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Deletes from SQLiteBatteryStatusLockReport only. A false result means no row had this
        /// id.
        /// </summary>
        internal async Task<bool> RemoveBatteryStatusLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing battery status for id " + id);
            Model.SQLite.Reports.SQLiteBatteryStatusLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteBatteryStatusLockReport, BatteryStatusLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region IsBatteryPoweredLockReport

        /// <summary>
        /// An id lookup in SQLiteIsBatteryPoweredLockReport, one of the tables ClearDatabase
        /// empties near the end of its report list.
        /// </summary>
        internal async Task<IsBatteryPoweredLockReport> GetIsBatteryPoweredLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching Is battery powered lock report " + id);
            IsBatteryPoweredLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteIsBatteryPoweredLockReport, IsBatteryPoweredLockReport>(id);
            return object2;
        }

        /// <summary>
        /// Writes one report row. ClearCacheData leaves this table alone, so a stored report
        /// survives a cache reset.
        /// </summary>
        internal async Task<bool> StoreIsBatteryPoweredLockReport(IsBatteryPoweredLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing Is Battery Powered LockReport " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteIsBatteryPoweredLockReport, IsBatteryPoweredLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Returns whether FindAndRemoveObject returned a row, not whether the report had been
        /// submitted.
        /// </summary>
        internal async Task<bool> RemoveIsBatteryPoweredLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing Is Battery Powered LockReport for id " + id);
            Model.SQLite.Reports.SQLiteIsBatteryPoweredLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteIsBatteryPoweredLockReport, IsBatteryPoweredLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region TemperatureValueLockReport

        /// <summary>
        /// An id lookup in SQLiteTemperatureValueLockReport only.
        /// </summary>
        internal async Task<TemperatureValueLockReport> GetTemperatureValueLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching Temperature Value LockReport " + id);
            TemperatureValueLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteTemperatureValueLockReport, TemperatureValueLockReport>(id);
            return object2;
        }

        /// <summary>
        /// Repeated stores of one report go through the id-keyed overload and keep a single row.
        /// </summary>
        internal async Task<bool> StoreTemperatureValueLockReport(TemperatureValueLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing Temperature Value LockReport " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteTemperatureValueLockReport, TemperatureValueLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// A false result means no temperature report with this id was stored.
        /// </summary>
        internal async Task<bool> RemoveTemperatureValueLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing Temperature Value LockReport for id " + id);
            Model.SQLite.Reports.SQLiteTemperatureValueLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteTemperatureValueLockReport, TemperatureValueLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region CommunicationFailedLockReport

        /// <summary>
        /// Reads SQLiteCommunicationFailedLockReport by id. Its pending rows come from
        /// GetAllUnsynchronizedCommunicationFailedLockReports.
        /// </summary>
        internal async Task<CommunicationFailedLockReport> GetCommunicationFailedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching comm failed lock report " + id);
            CommunicationFailedLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteCommunicationFailedLockReport, CommunicationFailedLockReport>(id);
            return object2;
        }

        /// <summary>
        /// The report is concatenated into the log before the upsert runs.
        /// </summary>
        internal async Task<bool> StoreCommunicationFailedLockReport(CommunicationFailedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing comm failed lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteCommunicationFailedLockReport, CommunicationFailedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Deletes by id in SQLiteCommunicationFailedLockReport. A null result from the remove
        /// becomes false.
        /// </summary>
        internal async Task<bool> RemoveCommunicationFailedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing communication failed report for id " + id);
            Model.SQLite.Reports.SQLiteCommunicationFailedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteCommunicationFailedLockReport, CommunicationFailedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region LockBlacklistInstalledVersionLockReport

        /// <summary>
        /// Looks in the report table only, not in SQLiteLockBlacklist. This report and the stored
        /// blacklist are separate rows.
        /// </summary>
        internal async Task<LockBlacklistInstalledVersionLockReport> GetLockBlacklistInstalledVersionLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching blacklist installed version lock report " + id);
            LockBlacklistInstalledVersionLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteLockBlacklistInstalledVersionLockReport, LockBlacklistInstalledVersionLockReport>(id);
            return object2;
        }

        /// <summary>
        /// Storing this report does not change any SQLiteLockBlacklist row or its Version.
        /// </summary>
        internal async Task<bool> StoreLockBlacklistInstalledVersionLockReport(LockBlacklistInstalledVersionLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing blacklist installed version lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteLockBlacklistInstalledVersionLockReport, LockBlacklistInstalledVersionLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// True only if a report row with this id was deleted.
        /// </summary>
        internal async Task<bool> RemoveLockBlacklistInstalledVersionLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing blacklist installed version for id " + id);
            Model.SQLite.Reports.SQLiteLockBlacklistInstalledVersionLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteLockBlacklistInstalledVersionLockReport, LockBlacklistInstalledVersionLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region KeyFileVersionLockReport

        /// <summary>
        /// A report lookup by id, separate from GetKeyFileByObjectId, which reads the key file
        /// table.
        /// </summary>
        internal async Task<KeyFileVersionLockReport> GetKeyFileVersionLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching keyfile version lock report " + id);
            KeyFileVersionLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteKeyFileVersionLockReport, KeyFileVersionLockReport>(id);
            return object2;
        }

        /// <summary>
        /// Writes the report only. The SQLiteKeyFile table is not touched.
        /// </summary>
        internal async Task<bool> StoreKeyFileVersionLockReport(KeyFileVersionLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing keyfile version lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteKeyFileVersionLockReport, KeyFileVersionLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Removes from SQLiteKeyFileVersionLockReport only. Key files stay.
        /// </summary>
        internal async Task<bool> RemoveKeyFileVersionLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing keyfile version for id " + id);
            Model.SQLite.Reports.SQLiteKeyFileVersionLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteKeyFileVersionLockReport, KeyFileVersionLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region LockedLockReport

        /// <summary>
        /// An id lookup in SQLiteLockedLockReport, a separate table from SQLiteUnlockedLockReport.
        /// </summary>
        internal async Task<LockedLockReport> GetLockedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching locked lock report " + id);
            LockedLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteLockedLockReport, LockedLockReport>(id);
            return object2;
        }

        /// <summary>
        /// A single upsert. This class has no bulk store for any report type.
        /// </summary>
        internal async Task<bool> StoreLockedLockReport(LockedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing locked lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteLockedLockReport, LockedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Returns false when no locked report had this id.
        /// </summary>
        internal async Task<bool> RemoveLockedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing locked lock report for id " + id);
            Model.SQLite.Reports.SQLiteLockedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteLockedLockReport, LockedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region PassthruUsedLockReport

        /// <summary>
        /// Reads the online passthru report table. Offline passthru reports have their own methods
        /// below.
        /// </summary>
        internal async Task<PassthruUsedLockReport> GetPassthruUsedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching passthru used lock report " + id);
            PassthruUsedLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLitePassthruUsedLockReport, PassthruUsedLockReport>(id);
            return object2;
        }

        /// <summary>
        /// Stores into SQLitePassthruUsedLockReport, not into SQLiteOfflinePassthruUsedLockReport.
        /// </summary>
        internal async Task<bool> StorePassthruUsedLockReport(PassthruUsedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing passthru used lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLitePassthruUsedLockReport, PassthruUsedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// A true result means one passthru used report row was deleted.
        /// </summary>
        internal async Task<bool> RemovePassthruUsedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing passthru used lock report for id " + id);
            Model.SQLite.Reports.SQLitePassthruUsedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLitePassthruUsedLockReport, PassthruUsedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region OfflinePassthruUsedLockReport

        /// <summary>
        /// An id lookup in SQLiteOfflinePassthruUsedLockReport. The SQLiteOfflinePassthru code rows
        /// are in a different table.
        /// </summary>
        internal async Task<OfflinePassthruUsedLockReport> GetOfflinePassthruUsedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching offlinepassthru used lock report " + id);
            OfflinePassthruUsedLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteOfflinePassthruUsedLockReport, OfflinePassthruUsedLockReport>(id);
            return object2;
        }

        /// <summary>
        /// Storing this report leaves the stored offline passthru rows unchanged.
        /// </summary>
        internal async Task<bool> StoreOfflinePassthruUsedLockReport(OfflinePassthruUsedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing offline passthru used lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteOfflinePassthruUsedLockReport, OfflinePassthruUsedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Removes only the report row. Any offline passthru row it refers to stays.
        /// </summary>
        internal async Task<bool> RemoveOfflinePassthruUsedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing offline passthru used lock report for id " + id);
            Model.SQLite.Reports.SQLiteOfflinePassthruUsedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteOfflinePassthruUsedLockReport, OfflinePassthruUsedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region SoftwareVersionLockReport

        /// <summary>
        /// Reads SQLiteSoftwareVersionLockReport by id. Bootloader versions are kept in a separate
        /// report table.
        /// </summary>
        internal async Task<SoftwareVersionLockReport> GetSoftwareVersionLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching SW version lock report " + id);
            SoftwareVersionLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteSoftwareVersionLockReport, SoftwareVersionLockReport>(id);
            return object2;
        }

        /// <summary>
        /// An upsert into the software version table through the overload without a predicate.
        /// </summary>
        internal async Task<bool> StoreSoftwareVersionLockReport(SoftwareVersionLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing SW version lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteSoftwareVersionLockReport, SoftwareVersionLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Returns whether a software version row with this id was deleted.
        /// </summary>
        internal async Task<bool> RemoveSoftwareVersionLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing SW version lock report for id " + id);
            Model.SQLite.Reports.SQLiteSoftwareVersionLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteSoftwareVersionLockReport, SoftwareVersionLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region UnlockedLockReport

        /// <summary>
        /// An id lookup in SQLiteUnlockedLockReport. GetAllUnsynchronizedUnlockedLockReports lists
        /// the table's pending rows.
        /// </summary>
        internal async Task<UnlockedLockReport> GetUnlockedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching unlocked lock report " + id);
            UnlockedLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteUnlockedLockReport, UnlockedLockReport>(id);
            return object2;
        }

        /// <summary>
        /// The log call runs before the write, so the entry appears even when the upsert then
        /// throws.
        /// </summary>
        internal async Task<bool> StoreUnlockedLockReport(UnlockedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing unlocked lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteUnlockedLockReport, UnlockedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// A null result from FindAndRemoveObject means no unlocked report had this id.
        /// </summary>
        internal async Task<bool> RemoveUnlockedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing unlocked lock report for id " + id);
            Model.SQLite.Reports.SQLiteUnlockedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteUnlockedLockReport, UnlockedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region UploadLogFileLockReport

        /// <summary>
        /// An id lookup in SQLiteUploadLogFileLockReport. Each upload report type has its own table
        /// and its own set of methods.
        /// </summary>
        internal async Task<UploadLogFileLockReport> GetUploadLogFileLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching upload log file lock report " + id);
            UploadLogFileLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteUploadLogFileLockReport, UploadLogFileLockReport>(id);
            return object2;
        }

        /// <summary>
        /// An upsert into SQLiteUploadLogFileLockReport through the overload without a predicate.
        /// </summary>
        internal async Task<bool> StoreUploadLogFileLockReport(UploadLogFileLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing upload log file lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteUploadLogFileLockReport, UploadLogFileLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// True only when an upload log file report row was deleted.
        /// </summary>
        internal async Task<bool> RemoveUploadLogFileLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing upload log file lock report for id " + id);
            Model.SQLite.Reports.SQLiteUploadLogFileLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteUploadLogFileLockReport, UploadLogFileLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region UploadCountersLockReport

        /// <summary>
        /// Reads SQLiteUploadCountersLockReport by id, like the other per-type Get methods.
        /// </summary>
        internal async Task<UploadCountersLockReport> GetUploadCountersLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching upload counters lock report " + id);
            UploadCountersLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteUploadCountersLockReport, UploadCountersLockReport>(id);
            return object2;
        }

        /// <summary>
        /// The log line runs before the upsert, as in the other Store methods.
        /// </summary>
        internal async Task<bool> StoreUploadCountersLockReport(UploadCountersLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing upload counters lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteUploadCountersLockReport, UploadCountersLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Returns false if no counters report had this id.
        /// </summary>
        internal async Task<bool> RemoveUploadCountersLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing upload coounters lock report for id " + id);
            Model.SQLite.Reports.SQLiteUploadCountersLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteUploadCountersLockReport, UploadCountersLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region UploadLockDataLockReport

        /// <summary>
        /// An id lookup in SQLiteUploadLockDataLockReport.
        /// </summary>
        internal async Task<UploadLockDataLockReport> GetUploadLockDataLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching upload lock data lock report " + id);
            UploadLockDataLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteUploadLockDataLockReport, UploadLockDataLockReport>(id);
            return object2;
        }

        /// <summary>
        /// Stores the lock data report through the id-keyed upsert.
        /// </summary>
        internal async Task<bool> StoreUploadLockDataLockReport(UploadLockDataLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing upload lock data lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteUploadLockDataLockReport, UploadLockDataLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// A null check turns the deletion result into a bool.
        /// </summary>
        internal async Task<bool> RemoveUploadLockDataLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing upload lock data lock report for id " + id);
            Model.SQLite.Reports.SQLiteUploadLockDataLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteUploadLockDataLockReport, UploadLockDataLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region UploadParametersLockReport

        /// <summary>
        /// A report lookup only. The parameter file and lock parameter tables are not read here.
        /// </summary>
        internal async Task<UploadParametersLockReport> GetUploadParametersLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching upload parameters lock report " + id);
            UploadParametersLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteUploadParametersLockReport, UploadParametersLockReport>(id);
            return object2;
        }

        /// <summary>
        /// Writes the report. SQLiteLockParameter rows are left unchanged.
        /// </summary>
        internal async Task<bool> StoreUploadParametersLockReport(UploadParametersLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing upload parameters lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteUploadParametersLockReport, UploadParametersLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// True when the parameters report row was removed.
        /// </summary>
        internal async Task<bool> RemoveUploadParametersLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing upload parameters lock report for id " + id);
            Model.SQLite.Reports.SQLiteUploadParametersLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteUploadParametersLockReport, UploadParametersLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region UploadSeedsLockReport

        /// <summary>
        /// An id lookup in SQLiteUploadSeedsLockReport.
        /// </summary>
        internal async Task<UploadSeedsLockReport> GetUploadSeedsLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching upload seeds lock report " + id);
            UploadSeedsLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteUploadSeedsLockReport, UploadSeedsLockReport>(id);
            return object2;
        }

        /// <summary>
        /// A single upsert of the seeds report.
        /// </summary>
        internal async Task<bool> StoreUploadSeedsLockReport(UploadSeedsLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing upload seeds lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteUploadSeedsLockReport, UploadSeedsLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Returns whether a seeds report row with this id was deleted.
        /// </summary>
        internal async Task<bool> RemoveUploadSeedsLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug("EncryptedSQLiteStorage", "Removing upload seeds lock report for id " + id);
            Model.SQLite.Reports.SQLiteUploadSeedsLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteUploadSeedsLockReport, UploadSeedsLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region WentLockReport

        /// <summary>
        /// Reads SQLiteWentLockReport by id. Arrived reports are kept in a separate table.
        /// </summary>
        internal async Task<WentLockReport> GetWentLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching arrived lock report " + id);
            WentLockReport object2 = await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteWentLockReport, WentLockReport>(id);
            return object2;
        }

        /// <summary>
        /// An upsert into SQLiteWentLockReport. GetAllUnsynchronizedWentLockReports returns its
        /// pending rows.
        /// </summary>
        internal async Task<bool> StoreWentLockReport(WentLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Storing went lock report " + reportObject);
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteWentLockReport, WentLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// A false result means no went report had this id.
        /// </summary>
        internal async Task<bool> RemoveWentLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing went lock report for id " + id);
            Model.SQLite.Reports.SQLiteWentLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteWentLockReport, WentLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region RequiresLiftedDoorHandleBeforeLocking

        /// <summary>
        /// Returns the lookup result directly, without a local. String.Format with a null id logs
        /// an empty value rather than throwing.
        /// </summary>
        internal async Task<RequiresLiftedDoorHandleBeforeLockingLockReport> GetRequiresLiftedDoorHandleBeforeLockingLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching RequiresLiftedDoorHandleBeforeLockingLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteRequiresLiftedDoorHandleBeforeLockingLockReport, RequiresLiftedDoorHandleBeforeLockingLockReport>(id);
        }

        /// <summary>
        /// Reads reportObject.ObjectId for the log line, so a null report throws before the store
        /// is attempted. The same holds for the other Store methods below that log ObjectId.
        /// </summary>
        internal async Task<bool> StoreRequiresLiftedDoorHandleBeforeLockingLockReport(RequiresLiftedDoorHandleBeforeLockingLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing RequiresLiftedDoorHandleBeforeLockingLockReport report: {0}", reportObject.ObjectId));
            // An upsert through the overload without a predicate, as in the earlier report types.
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteRequiresLiftedDoorHandleBeforeLockingLockReport, RequiresLiftedDoorHandleBeforeLockingLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Removal by id, with the same null check as the other report types.
        /// </summary>
        internal async Task<bool> RemoveRequiresLiftedDoorHandleBeforeLockingLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing RequiresLiftedDoorHandleBeforeLockingLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteRequiresLiftedDoorHandleBeforeLockingLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteRequiresLiftedDoorHandleBeforeLockingLockReport, RequiresLiftedDoorHandleBeforeLockingLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region SoftwareUpdateStarted

        /// <summary>
        /// An id lookup in SQLiteSoftwareUpdateStartedLockReport. Started, ended and aborted
        /// reports are three separate tables.
        /// </summary>
        internal async Task<SoftwareUpdateStartedLockReport> GetSoftwareUpdateStartedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching SoftwareUpdateStartedLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteSoftwareUpdateStartedLockReport, SoftwareUpdateStartedLockReport>(id);
        }

        internal async Task<bool> StoreSoftwareUpdateStartedLockReport(SoftwareUpdateStartedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing SoftwareUpdateStartedLockReport report: {0}", reportObject.ObjectId));
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteSoftwareUpdateStartedLockReport, SoftwareUpdateStartedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Deletes only the started report. Ended or aborted reports stay in their own tables.
        /// </summary>
        internal async Task<bool> RemoveSoftwareUpdateStartedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing SoftwareUpdateStartedLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteSoftwareUpdateStartedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteSoftwareUpdateStartedLockReport, SoftwareUpdateStartedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region SoftwareUpdateEnded

        /// <summary>
        /// An id lookup in SQLiteSoftwareUpdateEndedLockReport.
        /// </summary>
        internal async Task<SoftwareUpdateEndedLockReport> GetSoftwareUpdateEndedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching SoftwareUpdateEndedLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteSoftwareUpdateEndedLockReport, SoftwareUpdateEndedLockReport>(id);
        }

        /// <summary>
        /// Writes the ended report. The started report table is not touched.
        /// </summary>
        internal async Task<bool> StoreSoftwareUpdateEndedLockReport(SoftwareUpdateEndedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing SoftwareUpdateEndedLockReport report: {0}", reportObject.ObjectId));
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteSoftwareUpdateEndedLockReport, SoftwareUpdateEndedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// True when an ended report row with this id was deleted.
        /// </summary>
        internal async Task<bool> RemoveSoftwareUpdateEndedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing SoftwareUpdateEndedLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteSoftwareUpdateEndedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteSoftwareUpdateEndedLockReport, SoftwareUpdateEndedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region SoftwareUpdateAborted

        /// <summary>
        /// An id lookup in SQLiteSoftwareUpdateAbortedLockReport.
        /// </summary>
        internal async Task<SoftwareUpdateAbortedLockReport> GetSoftwareUpdateAbortedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching SoftwareUpdateAbortedLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteSoftwareUpdateAbortedLockReport, SoftwareUpdateAbortedLockReport>(id);
        }

        /// <summary>
        /// Only the aborted table is written. Storing this does not remove any started or ended
        /// row.
        /// </summary>
        internal async Task<bool> StoreSoftwareUpdateAbortedLockReport(SoftwareUpdateAbortedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing SoftwareUpdateAbortedLockReport report: {0}", reportObject.ObjectId));
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteSoftwareUpdateAbortedLockReport, SoftwareUpdateAbortedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Returns false if no aborted report had this id.
        /// </summary>
        internal async Task<bool> RemoveSoftwareUpdateAbortedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing SoftwareUpdateAbortedLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteSoftwareUpdateAbortedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteSoftwareUpdateAbortedLockReport, SoftwareUpdateAbortedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region B3FotaFirmwareApplied

        /// <summary>
        /// An id lookup in SQLiteB3FotaFirmwareAppliedLockReport. It reads no firmware file or
        /// content row.
        /// </summary>
        internal async Task<B3FotaFirmwareAppliedLockReport> GetB3FotaFirmwareAppliedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching B3FotaFirmwareAppliedLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteB3FotaFirmwareAppliedLockReport, B3FotaFirmwareAppliedLockReport>(id);
        }

        /// <summary>
        /// Storing this report leaves the SQLiteFirmwareFile and firmware content tables unchanged.
        /// </summary>
        internal async Task<bool> StoreB3FotaFirmwareAppliedLockReport(B3FotaFirmwareAppliedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing B3FotaFirmwareAppliedLockReport report: {0}", reportObject.ObjectId));
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteB3FotaFirmwareAppliedLockReport, B3FotaFirmwareAppliedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// A null check turns the removed row into the result.
        /// </summary>
        internal async Task<bool> RemoveB3FotaFirmwareAppliedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing B3FotaFirmwareAppliedLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteB3FotaFirmwareAppliedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteB3FotaFirmwareAppliedLockReport, B3FotaFirmwareAppliedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region B3FotaSessionEnded

        /// <summary>
        /// An id lookup in SQLiteB3FotaSessionEndedLockReport.
        /// </summary>
        internal async Task<B3FotaSessionEndedLockReport> GetB3FotaSessionEndedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching B3FotaSessionEndedLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteB3FotaSessionEndedLockReport, B3FotaSessionEndedLockReport>(id);
        }

        /// <summary>
        /// An upsert into the session ended table through the overload without a predicate.
        /// </summary>
        internal async Task<bool> StoreB3FotaSessionEndedLockReport(B3FotaSessionEndedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing B3FotaSessionEndedLockReport report: {0}", reportObject.ObjectId));
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteB3FotaSessionEndedLockReport, B3FotaSessionEndedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// True only when a session ended row with this id was removed.
        /// </summary>
        internal async Task<bool> RemoveB3FotaSessionEndedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing B3FotaSessionEndedLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteB3FotaSessionEndedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteB3FotaSessionEndedLockReport, B3FotaSessionEndedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region B3FotaSupported

        /// <summary>
        /// An id lookup in SQLiteB3FotaSupportedLockReport.
        /// </summary>
        internal async Task<B3FotaSupportedLockReport> GetB3FotaSupportedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching B3FotaSupportedLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteB3FotaSupportedLockReport, B3FotaSupportedLockReport>(id);
        }

        /// <summary>
        /// Writes the supported report row.
        /// </summary>
        internal async Task<bool> StoreB3FotaSupportedLockReport(B3FotaSupportedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing B3FotaSupportedLockReport report: {0}", reportObject.ObjectId));
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteB3FotaSupportedLockReport, B3FotaSupportedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Returns false when no supported report had this id.
        /// </summary>
        internal async Task<bool> RemoveB3FotaSupportedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing B3FotaSupportedLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteB3FotaSupportedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteB3FotaSupportedLockReport, B3FotaSupportedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region BootloaderVersion

        /// <summary>
        /// Reads SQLiteBootloaderVersionLockReport by id. This table is separate from the software
        /// version table.
        /// </summary>
        internal async Task<BootloaderVersionLockReport> GetBootloaderVersionLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching BootloaderVersionLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteBootloaderVersionLockReport, BootloaderVersionLockReport>(id);
        }

        /// <summary>
        /// An upsert of the bootloader version report.
        /// </summary>
        internal async Task<bool> StoreBootloaderVersionLockReport(BootloaderVersionLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing BootloaderVersionLockReport report: {0}", reportObject.ObjectId));
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteBootloaderVersionLockReport, BootloaderVersionLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// True when a bootloader version row was deleted.
        /// </summary>
        internal async Task<bool> RemoveBootloaderVersionLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing BootloaderVersionLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteBootloaderVersionLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteBootloaderVersionLockReport, BootloaderVersionLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region MeasuringEnergyCostSupportedLockReport

        /// <summary>
        /// An id lookup in SQLiteMeasuringEnergyCostSupportedLockReport.
        /// </summary>
        internal async Task<MeasuringEnergyCostSupportedLockReport> GetMeasuringEnergyCostSupportedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching MeasuringEnergyCostSupportedLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteMeasuringEnergyCostSupportedLockReport, MeasuringEnergyCostSupportedLockReport>(id);
        }

        /// <summary>
        /// An upsert through the overload without a predicate. ClearCacheData keeps this table.
        /// </summary>
        internal async Task<bool> StoreMeasuringEnergyCostSupportedLockReport(MeasuringEnergyCostSupportedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing MeasuringEnergyCostSupportedLockReport report: {0}", reportObject.ObjectId));
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteMeasuringEnergyCostSupportedLockReport, MeasuringEnergyCostSupportedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// Returns false when no row with this id was found to delete.
        /// </summary>
        internal async Task<bool> RemoveMeasuringEnergyCostSupportedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing MeasuringEnergyCostSupportedLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteMeasuringEnergyCostSupportedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteMeasuringEnergyCostSupportedLockReport, MeasuringEnergyCostSupportedLockReport>(id);
            return deletedObject != null;
        }

        #endregion

        #region BatteryResistorSupportedLockReport

        /// <summary>
        /// An id lookup in SQLiteBatteryResistorSupportedLockReport, the last report table
        /// ClearDatabase empties.
        /// </summary>
        internal async Task<BatteryResistorSupportedLockReport> GetBatteryResistorSupportedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Fetching BatteryResistorSupportedLockReport report: {0}", id));
            return await storage.FindAndExtractObject<Model.SQLite.Reports.SQLiteBatteryResistorSupportedLockReport, BatteryResistorSupportedLockReport>(id);
        }

        /// <summary>
        /// A single upsert of the battery resistor report.
        /// </summary>
        internal async Task<bool> StoreBatteryResistorSupportedLockReport(BatteryResistorSupportedLockReport reportObject)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Storing BatteryResistorSupportedLockReport report: {0}", reportObject.ObjectId));
            await storage.InsertOrUpdateObject<Model.SQLite.Reports.SQLiteBatteryResistorSupportedLockReport, BatteryResistorSupportedLockReport>(reportObject);
            return true;
        }

        /// <summary>
        /// True only when a battery resistor report row was deleted.
        /// </summary>
        internal async Task<bool> RemoveBatteryResistorSupportedLockReportByObjectId(String id)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Removing BatteryResistorSupportedLockReport report for id: {0}", id));
            Model.SQLite.Reports.SQLiteBatteryResistorSupportedLockReport deletedObject = await storage.FindAndRemoveObject<Model.SQLite.Reports.SQLiteBatteryResistorSupportedLockReport, BatteryResistorSupportedLockReport>(id);
            return deletedObject != null;
        }

        #endregion


        #region Mappings

        /// <summary>
        /// Returns all group mappings for the group, across every object type.
        /// </summary>
        public async Task<GroupRenritoObjectMappingCollection> GetGroupRenritoObjectMappingsByGroup(String groupId)
        {
            // No log line here. The filter is GroupId alone, so a caller that needs one kind of
            // object must sort the rows by RenritoObjectType.
            GroupRenritoObjectMappingCollection objects = await storage
                                                              .FindAndExtractObjects<Model.SQLite.SQLiteGroupRenritoObjectMapping, DigitalKey.Model.GroupRenritoObjectMapping, DigitalKey.Model.GroupRenritoObjectMappingCollection>(u => u.GroupId == groupId);
            return objects;
        }

        /// <summary>
        /// Upserts by the triple of object id, object type and group id. The same object id under a
        /// different type is a separate mapping.
        /// </summary>
        public async Task<bool> StoreGroupRenritoObjectMapping(GroupRenritoObjectMapping mapping)
        {
            await storage.InsertOrUpdateObject<Model.SQLite.SQLiteGroupRenritoObjectMapping, DigitalKey.Model.GroupRenritoObjectMapping>(mapping, u => u.RenritoObjectId == mapping.RenritoObjectId && u.RenritoObjectType == mapping.RenritoObjectType && u.GroupId == mapping.GroupId);
            return true;
        }

        /// <summary>
        /// Bulk insert with no duplicate check on the triple.
        /// </summary>
        public async Task<bool> StoreGroupRenritoObjectMappings(List<GroupRenritoObjectMapping> mappings)
        {
            // No log line and no Count read here, so the list goes to BulkInsertObjects unchecked.
            await storage.BulkInsertObjects<Model.SQLite.SQLiteGroupRenritoObjectMapping, DigitalKey.Model.GroupRenritoObjectMapping>(mappings);
            return true;
        }

        /// <summary>
        /// Deletes the row matching object id, object type and group id. Returns false if no such
        /// mapping was stored.
        /// </summary>
        public async Task<bool> RemoveGroupRenritoObjectMapping(GroupRenritoObjectMapping mapping)
        {
            // Fields of the mapping other than object id, object type and group id play no part in
            // the match.
            Model.SQLite.SQLiteGroupRenritoObjectMapping deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteGroupRenritoObjectMapping, DigitalKey.Model.GroupRenritoObjectMapping>(u => u.RenritoObjectId == mapping.RenritoObjectId && u.RenritoObjectType == mapping.RenritoObjectType && u.GroupId == mapping.GroupId);
            return deletedObject != null;
        }

        /// <summary>
        /// Removes mappings one at a time, in list order. Always returns true, even when some
        /// mappings did not exist. An exception stops the loop and leaves the rest in place.
        /// </summary>
        public async Task<bool> RemoveGroupRenritoObjectMappings(List<GroupRenritoObjectMapping> mappings)
        {
            // Example: for three mappings where the second is not stored, the first is removed,
            // the second call returns false unnoticed, and the third is still removed.
            foreach (DigitalKey.Model.GroupRenritoObjectMapping mapping in mappings)
            {
                await RemoveGroupRenritoObjectMapping(mapping);
            }
            return true;
        }

        /// <summary>
        /// Both id and type must match, so the same id used by different object types is not mixed
        /// up.
        /// </summary>
        public async Task<RenritoObjectRenritoObjectHolderMappingCollection> GetRenritoObjectRenritoObjectHolderMappingsByRenritoObject(String renritoObjectId, RenritoObjectType renritoObjectType)
        {
            RenritoObjectRenritoObjectHolderMappingCollection objects = await storage
                                                              .FindAndExtractObjects<Model.SQLite.SQLiteRenritoObjectRenritoObjectHolderMapping, DigitalKey.Model.RenritoObjectRenritoObjectHolderMapping, DigitalKey.Model.RenritoObjectRenritoObjectHolderMappingCollection>(u => u.RenritoObjectId == renritoObjectId && u.RenritoObjectType == renritoObjectType);
            return objects;
        }

        /// <summary>
        /// Both the holder id and the holder type must match.
        /// </summary>
        public async Task<RenritoObjectRenritoObjectHolderMappingCollection> GetRenritoObjectRenritoObjectHolderMappingsByRenritoObjectHolder(String renritoObjectHolderId, RenritoObjectHolderType renritoObjectHolderType)
        {
            RenritoObjectRenritoObjectHolderMappingCollection objects = await storage
                                                              .FindAndExtractObjects<Model.SQLite.SQLiteRenritoObjectRenritoObjectHolderMapping, DigitalKey.Model.RenritoObjectRenritoObjectHolderMapping, DigitalKey.Model.RenritoObjectRenritoObjectHolderMappingCollection>(u => u.RenritoObjectHolderId == renritoObjectHolderId && u.RenritoObjectHolderType == renritoObjectHolderType);
            return objects;
        }

        /// <summary>
        /// Matches on all four fields: holder id, holder type, object id and object type. Returns
        /// false if none matched.
        /// </summary>
        public async Task<bool> RemoveRenritoObjectRenritoObjectHolderMapping(DigitalKey.Model.RenritoObjectRenritoObjectHolderMapping mapping)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing mapping " + mapping);
            // Logged before the delete, so the entry appears whether or not a row matches.
            Model.SQLite.SQLiteRenritoObjectRenritoObjectHolderMapping deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteRenritoObjectRenritoObjectHolderMapping, DigitalKey.Model.RenritoObjectRenritoObjectHolderMapping>(u => u.RenritoObjectHolderId == mapping.RenritoObjectHolderId && u.RenritoObjectHolderType == mapping.RenritoObjectHolderType && u.RenritoObjectId == mapping.RenritoObjectId && u.RenritoObjectType == mapping.RenritoObjectType);
            return deletedObject != null;
        }

        /// <summary>
        /// Bulk insert with no check on those four fields.
        /// </summary>
        public async Task<bool> StoreRenritoObjectRenritoObjectHolderMappings(List<DigitalKey.Model.RenritoObjectRenritoObjectHolderMapping> mappings)
        {
            // A bulk insert with no log line and no Count read.
            await storage.BulkInsertObjects<Model.SQLite.SQLiteRenritoObjectRenritoObjectHolderMapping, DigitalKey.Model.RenritoObjectRenritoObjectHolderMapping>(mappings);
            return true;
        }

        /// <summary>
        /// Resolves a holder to its stored entity by type. Returns null for any holder type not
        /// listed here, as well as when the lookup finds nothing.
        /// </summary>
        internal async Task<RenritoObjectHolder> GetRenritoObjectHolder(String renritoObjectHolderid, RenritoObjectHolderType renritoObjectHolderType)
        {
            // The switch uses the holder type alone. The id is passed unchanged to the lookup for
            // that type.
            switch(renritoObjectHolderType)
            {
                case RenritoObjectHolderType.Client:
                    // Calls this class's internal hiding GetClientByObjectId, which forwards to
                    // the base lookup.
                    return await GetClientByObjectId(renritoObjectHolderid);
                case RenritoObjectHolderType.Location:
                    return await GetLocationByObjectId(renritoObjectHolderid);
                case RenritoObjectHolderType.KeySafe:
                    return await GetKeySafeByObjectId(renritoObjectHolderid);
                case RenritoObjectHolderType.MedicineCabinet:
                    return await GetMedicineCabinetByObjectId(renritoObjectHolderid);
                // Holder types without a branch yield null rather than an exception. Callers must
                // handle null for these.
                default:
                    return null;
            }
        }

        /// <summary>
        /// The filter is GroupId alone. Each returned row names one location by LocationId.
        /// </summary>
        internal async Task<DigitalKey.Model.GroupLocationMappingCollection> GetGroupLocationMappingsByGroup(String groupId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching location mappings for Group " + groupId);
            DigitalKey.Model.GroupLocationMappingCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteGroupLocationMapping, DigitalKey.Model.GroupLocationMapping, DigitalKey.Model.GroupLocationMappingCollection>(u => u.GroupId == groupId);
            return objects;
        }

        /// <summary>
        /// A bulk insert with no match on LocationId and GroupId, the pair that
        /// RemoveGroupLocationMapping matches on.
        /// </summary>
        internal async Task<Boolean> StoreGroupLocationMappings(List<DigitalKey.Model.GroupLocationMapping> mappings)
        {
            await storage.BulkInsertObjects<Model.SQLite.SQLiteGroupLocationMapping, DigitalKey.Model.GroupLocationMapping>(mappings);
            return true;
        }

        /// <summary>
        /// Matches on LocationId and GroupId. Returns false if the pair was not stored.
        /// </summary>
        internal async Task<Boolean> RemoveGroupLocationMapping(DigitalKey.Model.GroupLocationMapping mapping)
        {
            Model.SQLite.SQLiteGroupLocationMapping deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteGroupLocationMapping, DigitalKey.Model.GroupLocationMapping>(u => u.LocationId == mapping.LocationId && u.GroupId == mapping.GroupId);
            return deletedObject != null;
        }

        /// <summary>
        /// Sequential removal. Always returns true, even when some pairs did not exist.
        /// </summary>
        internal async Task<Boolean> RemoveGroupLocationMappings(List<DigitalKey.Model.GroupLocationMapping> mappings)
        {
            // An exception from one removal stops the loop and leaves later pairs in place.
            // Earlier pairs are already gone.
            foreach (DigitalKey.Model.GroupLocationMapping mapping in mappings)
            {
                await RemoveGroupLocationMapping(mapping);
            }
            return true;
        }

        /// <summary>
        /// The filter is GroupId alone. Each returned row names one key safe by KeySafeId.
        /// </summary>
        internal async Task<DigitalKey.Model.GroupKeySafeMappingCollection> GetGroupKeySafeMappingsByGroup(String groupId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching keysafe mappings for Group " + groupId);
            DigitalKey.Model.GroupKeySafeMappingCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteGroupKeySafeMapping, DigitalKey.Model.GroupKeySafeMapping, DigitalKey.Model.GroupKeySafeMappingCollection>(u => u.GroupId == groupId);
            return objects;
        }

        /// <summary>
        /// A bulk insert with no match on KeySafeId and GroupId.
        /// </summary>
        internal async Task<Boolean> StoreGroupKeySafeMappings(List<DigitalKey.Model.GroupKeySafeMapping> mappings)
        {
            await storage.BulkInsertObjects<Model.SQLite.SQLiteGroupKeySafeMapping, DigitalKey.Model.GroupKeySafeMapping>(mappings);
            return true;
        }

        /// <summary>
        /// Matches on KeySafeId and GroupId.
        /// </summary>
        internal async Task<Boolean> RemoveGroupKeySafeMapping(DigitalKey.Model.GroupKeySafeMapping mapping)
        {
            // Returns false when no row matched both fields.
            Model.SQLite.SQLiteGroupKeySafeMapping deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteGroupKeySafeMapping, DigitalKey.Model.GroupKeySafeMapping>(u => u.KeySafeId == mapping.KeySafeId && u.GroupId == mapping.GroupId);
            return deletedObject != null;
        }

        /// <summary>
        /// Sequential removal. Always returns true.
        /// </summary>
        internal async Task<Boolean> RemoveGroupKeySafeMappings(List<DigitalKey.Model.GroupKeySafeMapping> mappings)
        {
            // Example: for pairs P1 and P2 where only P2 is stored, the call for P1 returns false,
            // P2 is removed, and the method still returns true.
            foreach (DigitalKey.Model.GroupKeySafeMapping mapping in mappings)
            {
                await RemoveGroupKeySafeMapping(mapping);
            }
            return true;
        }

        /// <summary>
        /// The filter is GroupId alone. Each returned row names one cabinet by MedicineCabinetId.
        /// </summary>
        internal async Task<DigitalKey.Model.GroupMedicineCabinetMappingCollection> GetGroupMedicineCabinetMappingsByGroup(String groupId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching medicine cabinet mappings for Group " + groupId);
            DigitalKey.Model.GroupMedicineCabinetMappingCollection objects = await storage.FindAndExtractObjects<Model.SQLite.SQLiteGroupMedicineCabinetMapping, DigitalKey.Model.GroupMedicineCabinetMapping, DigitalKey.Model.GroupMedicineCabinetMappingCollection>(u => u.GroupId == groupId);
            return objects;
        }

        /// <summary>
        /// A bulk insert with no match on MedicineCabinetId and GroupId.
        /// HasGroupMedicineCabinetMapping still finds a pair that was stored more than once.
        /// </summary>
        internal async Task<Boolean> StoreGroupMedicineCabinetMappings(List<DigitalKey.Model.GroupMedicineCabinetMapping> mappings)
        {
            await storage.BulkInsertObjects<Model.SQLite.SQLiteGroupMedicineCabinetMapping, DigitalKey.Model.GroupMedicineCabinetMapping>(mappings);
            return true;
        }

        /// <summary>
        /// Matches on MedicineCabinetId and GroupId.
        /// </summary>
        internal async Task<Boolean> RemoveGroupMedicineCabinetMapping(DigitalKey.Model.GroupMedicineCabinetMapping mapping)
        {
            // A null result from FindAndRemoveObject becomes false.
            Model.SQLite.SQLiteGroupMedicineCabinetMapping deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteGroupMedicineCabinetMapping, DigitalKey.Model.GroupMedicineCabinetMapping>(u => u.MedicineCabinetId == mapping.MedicineCabinetId && u.GroupId == mapping.GroupId);
            return deletedObject != null;
        }

        /// <summary>
        /// Sequential removal. Always returns true.
        /// </summary>
        internal async Task<Boolean> RemoveGroupMedicineCabinetMappings(List<DigitalKey.Model.GroupMedicineCabinetMapping> mappings)
        {
            // Stops at the first exception. Pairs after it stay stored.
            foreach (DigitalKey.Model.GroupMedicineCabinetMapping mapping in mappings)
            {
                await RemoveGroupMedicineCabinetMapping(mapping);
            }
            return true;
        }

        /// <summary>
        /// True if at least one mapping exists for this group and medicine cabinet pair.
        /// </summary>
        internal async Task<Boolean> HasGroupMedicineCabinetMapping(String groupId, String medicineCabinetId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, String.Format("Checking mappings for Group {0} and MedicingCabinet {1}", groupId, medicineCabinetId));
            // Only null is tested. The mapping's other fields are not read, so any row with this
            // pair counts.
            DigitalKey.Model.GroupMedicineCabinetMapping mapping = await storage.FindAndExtractObject<Model.SQLite.SQLiteGroupMedicineCabinetMapping, DigitalKey.Model.GroupMedicineCabinetMapping>(u => u.GroupId == groupId && u.MedicineCabinetId == medicineCabinetId);
            if(mapping == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The client side of the client location mapping table.
        /// GetClientLocationMappingsByLocationId reads the same table by the other column.
        /// </summary>
        internal async Task<DigitalKey.Model.ClientLocationMappingCollection> GetClientLocationMappingsByClientId(String clientId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching client locations mappings for client " + clientId);
            DigitalKey.Model.ClientLocationMappingCollection collection = await storage.FindAndExtractObjects<Model.SQLite.SQLiteClientLocationMapping, 
                                                                                                                  DigitalKey.Model.ClientLocationMapping, 
                                                                                                                  DigitalKey.Model.ClientLocationMappingCollection>(u => u.ClientId == clientId);
            return collection;
        }

        /// <summary>
        /// The location side of the same table. Every row with this LocationId is returned, one for
        /// each stored client link.
        /// </summary>
        internal async Task<DigitalKey.Model.ClientLocationMappingCollection> GetClientLocationMappingsByLocationId(String locationId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching location client mappings for location " + locationId);
            DigitalKey.Model.ClientLocationMappingCollection collection = await storage.FindAndExtractObjects<Model.SQLite.SQLiteClientLocationMapping, 
                                                                                                                  DigitalKey.Model.ClientLocationMapping, 
                                                                                                                  DigitalKey.Model.ClientLocationMappingCollection>(u => u.LocationId == locationId);
            return collection;
        }

        /// <summary>
        /// A bulk insert with no matching. GetClientsAmountOfDevicesView counts a repeated client
        /// and location pair only once.
        /// </summary>
        internal async Task<Boolean> StoreClientLocationMappings(List<DigitalKey.Model.ClientLocationMapping> mappings)
        {
            await storage.BulkInsertObjects<Model.SQLite.SQLiteClientLocationMapping, DigitalKey.Model.ClientLocationMapping>(mappings);
            return true;
        }

        /// <summary>
        /// Matches on ClientId and LocationId.
        /// </summary>
        internal async Task<Boolean> RemoveClientLocationMapping(DigitalKey.Model.ClientLocationMapping mapping)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing mapping " + mapping);
            // Logged before the delete. Returns false when no row had both ClientId and
            // LocationId.
            Model.SQLite.SQLiteClientLocationMapping deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteClientLocationMapping, DigitalKey.Model.ClientLocationMapping>(u => u.ClientId == mapping.ClientId && u.LocationId == mapping.LocationId);
            return deletedObject != null;
        }

        /// <summary>
        /// The client side of the client key safe mapping table.
        /// </summary>
        internal async Task<DigitalKey.Model.ClientKeySafeMappingCollection> GetClientKeySafeMappingsByClientId(String clientId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching client keysafes mappings for client " + clientId);
            DigitalKey.Model.ClientKeySafeMappingCollection mappings = await storage.FindAndExtractObjects<Model.SQLite.SQLiteClientKeySafeMapping,
                                                                                                           DigitalKey.Model.ClientKeySafeMapping,
                                                                                                           DigitalKey.Model.ClientKeySafeMappingCollection>(u => u.ClientId == clientId);
            return mappings;
        }

        /// <summary>
        /// The key safe side of the same table, filtered on KeySafeId.
        /// </summary>
        internal async Task<DigitalKey.Model.ClientKeySafeMappingCollection> GetClientKeySafeMappingsByKeySafeId(String KeySafeId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching keysafe client mappings for keysafe " + KeySafeId);
            DigitalKey.Model.ClientKeySafeMappingCollection mappings = await storage.FindAndExtractObjects<Model.SQLite.SQLiteClientKeySafeMapping,
                                                                                                           DigitalKey.Model.ClientKeySafeMapping,
                                                                                                           DigitalKey.Model.ClientKeySafeMappingCollection>(u => u.KeySafeId == KeySafeId);
            return mappings;
        }

        /// <summary>
        /// A bulk insert with no matching. A repeated pair counts once in the KeysafeCount of the
        /// device count view.
        /// </summary>
        internal async Task<Boolean> StoreClientKeySafeMappings(List<DigitalKey.Model.ClientKeySafeMapping> mappings)
        {
            await storage.BulkInsertObjects<Model.SQLite.SQLiteClientKeySafeMapping, DigitalKey.Model.ClientKeySafeMapping>(mappings);
            return true;
        }

        /// <summary>
        /// Matches on ClientId and KeySafeId.
        /// </summary>
        internal async Task<Boolean> RemoveClientKeySafeMapping(DigitalKey.Model.ClientKeySafeMapping mapping)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing mapping " + mapping);
            // Logs the mapping first, then the null check reports whether a row was deleted.
            Model.SQLite.SQLiteClientKeySafeMapping deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteClientKeySafeMapping, DigitalKey.Model.ClientKeySafeMapping>(u => u.ClientId == mapping.ClientId && u.KeySafeId == mapping.KeySafeId);
            return deletedObject != null;
        }

        /// <summary>
        /// The client side of the client medicine cabinet mapping table.
        /// </summary>
        internal async Task<DigitalKey.Model.ClientMedicineCabinetMappingCollection> GetClientMedicineCabinetMappingsByClientId(String clientId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching client medicine cabinet mappings for client " + clientId);
            DigitalKey.Model.ClientMedicineCabinetMappingCollection mappings = await storage.FindAndExtractObjects<Model.SQLite.SQLiteClientMedicineCabinetMapping,
                                                                                                                    DigitalKey.Model.ClientMedicineCabinetMapping,
                                                                                                                    DigitalKey.Model.ClientMedicineCabinetMappingCollection>(u => u.ClientId == clientId);
            return mappings;
        }

        /// <summary>
        /// The cabinet side of the same table, filtered on MedicineCabinetId.
        /// </summary>
        internal async Task<DigitalKey.Model.ClientMedicineCabinetMappingCollection> GetClientMedicineCabinetMappingsByMedicineCabinetId(String medicineCabinetId)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Fetching medicine cabinet client mappings for medicine cabinet " + medicineCabinetId);
            DigitalKey.Model.ClientMedicineCabinetMappingCollection mappings = await storage.FindAndExtractObjects<Model.SQLite.SQLiteClientMedicineCabinetMapping,
                                                                                                                    DigitalKey.Model.ClientMedicineCabinetMapping,
                                                                                                                    DigitalKey.Model.ClientMedicineCabinetMappingCollection>(u => u.MedicineCabinetId == medicineCabinetId);
            return mappings;
        }

        /// <summary>
        /// A bulk insert with no matching. A repeated pair counts once in the MedicCount of the
        /// device count view.
        /// </summary>
        internal async Task<Boolean> StoreClientMedicineCabinetMappings(List<DigitalKey.Model.ClientMedicineCabinetMapping> mappings)
        {
            await storage.BulkInsertObjects<Model.SQLite.SQLiteClientMedicineCabinetMapping, DigitalKey.Model.ClientMedicineCabinetMapping>(mappings);
            return true;
        }

        /// <summary>
        /// Matches on ClientId and MedicineCabinetId.
        /// </summary>
        internal async Task<Boolean> RemoveClientMedicineCabinetMapping(DigitalKey.Model.ClientMedicineCabinetMapping mapping)
        {
            SharedCore.Logging.Logger.Debug(DEBUG_TAG, "Removing mapping " + mapping);
            // Returns false when nothing was deleted.
            Model.SQLite.SQLiteClientMedicineCabinetMapping deletedObject = await storage.FindAndRemoveObject<Model.SQLite.SQLiteClientMedicineCabinetMapping, DigitalKey.Model.ClientMedicineCabinetMapping>(u => u.ClientId == mapping.ClientId && u.MedicineCabinetId == mapping.MedicineCabinetId);
            return deletedObject != null;
        }

        #endregion

        #region Views

        /// <summary>
        /// Builds one row per client with a count of each device kind. The raw SQL depends on the
        /// SQLite table and column names, so renaming a row type or property breaks this query
        /// without a compile error.
        /// </summary>
        internal async Task<List<ClientsAmountOfDevicesView>> GetClientsAmountOfDevicesView()
        {
            // LEFT OUTER JOINs keep clients with no devices, and ifnull turns their missing counts
            // into 0. COUNT DISTINCT counts duplicate mapping rows once. Example: two identical
            // client-location rows give LocationCount 1. The lock count uses only holder mappings
            // where both type columns equal 1, so it depends on those enum values. Bluetooth tags
            // are counted by distinct serial number per ClientId.
            String rawQuery = @"SELECT SQLiteClient.ObjectId AS ClientId, SQLiteClient.ExternalId AS ClientExternalId, ifnull(LockCountTable.LockCount, 0) AS LockCount, ifnull(LocationCountTable.LocationCount, 0) AS LocationCount, ifnull(KeysafeCountTable.KeysafeCount, 0) AS KeysafeCount, ifnull(MedicCountTable.MedicCount, 0) AS MedicCount, ifnull(BluetoothTagCountTable.BluetoothTagCount, 0) AS BluetoothTagCount
                                FROM SQLiteClient
                                LEFT OUTER JOIN(SELECT SQLiteRenritoObjectRenritoObjectHolderMapping.RenritoObjectHolderId, COUNT(DISTINCT SQLiteRenritoObjectRenritoObjectHolderMapping.RenritoObjectId) as LockCount
				                                FROM SQLiteRenritoObjectRenritoObjectHolderMapping
				                                WHERE SQLiteRenritoObjectRenritoObjectHolderMapping.RenritoObjectHolderType = 1 
				                                AND SQLiteRenritoObjectRenritoObjectHolderMapping.RenritoObjectType = 1
				                                GROUP BY SQLiteRenritoObjectRenritoObjectHolderMapping.RenritoObjectHolderId) LockCountTable
                                ON SQLiteClient.ObjectId = LockCountTable.RenritoObjectHolderId
                                LEFT OUTER JOIN(SELECT SQLiteClientLocationMapping.ClientId, COUNT(DISTINCT SQLiteClientLocationMapping.LocationId) as LocationCount
				                                FROM SQLiteClientLocationMapping
				                                GROUP BY SQLiteClientLocationMapping.ClientId) LocationCountTable
                                ON SQLiteClient.ObjectId = LocationCountTable.ClientId
                                LEFT OUTER JOIN(SELECT SQLiteClientKeysafeMapping.ClientId, COUNT(DISTINCT SQLiteClientKeysafeMapping.KeysafeId) as KeysafeCount
				                                FROM SQLiteClientKeysafeMapping
				                                GROUP BY SQLiteClientKeysafeMapping.ClientId) KeysafeCountTable
                                ON SQLiteClient.ObjectId = KeysafeCountTable.ClientId
                                LEFT OUTER JOIN(SELECT SQLiteClientMedicineCabinetMapping.ClientId, COUNT(DISTINCT SQLiteClientMedicineCabinetMapping.MedicineCabinetId) as MedicCount
				                                FROM SQLiteClientMedicineCabinetMapping
				                                GROUP BY SQLiteClientMedicineCabinetMapping.ClientId) MedicCountTable
                                ON SQLiteClient.ObjectId = MedicCountTable.ClientId
                                LEFT OUTER JOIN(SELECT SQLiteBluetoothTag.ClientId, COUNT(DISTINCT SQLiteBluetoothTag.SerialNumber) as BluetoothTagCount
                                                FROM SQLiteBluetoothTag
                                                GROUP BY SQLiteBluetoothTag.ClientId) BluetoothTagCountTable
                                ON SQLiteClient.ObjectId = BluetoothTagCountTable.ClientId";

            // The result rows are read into the view row type and converted to
            // ClientsAmountOfDevicesView. Column aliases in the query must match that type's
            // property names.
            List<ClientsAmountOfDevicesView> lockAccessItems = await storage.ExecuteRaw<Model.SQLite.Views.SQLiteClientsAmountOfDevicesView, ClientsAmountOfDevicesView>(rawQuery);
            // Yields one element for each SQLiteClient row. The outer query selects from that
            // table, and every join is a LEFT OUTER JOIN on a subquery grouped by the client-side
            // id, so no join can add rows. Example: a client with one location mapped twice, one
            // key safe and no tags gives LocationCount 1, KeysafeCount 1 and BluetoothTagCount 0.
            return lockAccessItems;
        }

        #endregion

        #region Reports (Get all Unsynced)
        /// <summary>
        /// Each method in this region returns the pending reports of one type through the inherited
        /// FindAndExtractUnsubmittedReports helper. Reports stay pending until they are removed by
        /// their Remove method or cleared by ClearDatabase.
        /// </summary>
        internal async Task<ReportCollection<DigitalKey.Model.Reports.ArrivedLockReport>> GetAllUnsynchronizedArrivedLockReports()
        {
            // FindAndExtractUnsubmittedReports is called on the base class directly, not through
            // the storage member. Its type arguments are the row type, the model type and the
            // result collection.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteArrivedLockReport, DigitalKey.Model.Reports.ArrivedLockReport, ReportCollection<DigitalKey.Model.Reports.ArrivedLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.BatteryChangeLockReport>> GetAllUnsynchronizedBatteryChangeLockReports()
        {
            // Reads the battery change table. RemoveBatteryChangeLockReportByObjectId deletes rows
            // from the same table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteBatteryChangeLockReport, DigitalKey.Model.Reports.BatteryChangeLockReport, ReportCollection<DigitalKey.Model.Reports.BatteryChangeLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.BatteryStatusLockReport>> GetAllUnsynchronizedBatteryStatusLockReports()
        {
            // Reads SQLiteBatteryStatusLockReport through the same base helper.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteBatteryStatusLockReport, DigitalKey.Model.Reports.BatteryStatusLockReport, ReportCollection<DigitalKey.Model.Reports.BatteryStatusLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.CommunicationFailedLockReport>> GetAllUnsynchronizedCommunicationFailedLockReports()
        {
            // Reads the communication failed report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteCommunicationFailedLockReport, DigitalKey.Model.Reports.CommunicationFailedLockReport, ReportCollection<DigitalKey.Model.Reports.CommunicationFailedLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.LockBlacklistInstalledVersionLockReport>> GetAllUnsynchronizedLockBlacklistInstalledVersionLockReports()
        {
            // Reads the blacklist installed version report table. It does not read
            // SQLiteLockBlacklist.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteLockBlacklistInstalledVersionLockReport, DigitalKey.Model.Reports.LockBlacklistInstalledVersionLockReport, ReportCollection<DigitalKey.Model.Reports.LockBlacklistInstalledVersionLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.KeyFileVersionLockReport>> GetAllUnsynchronizedKeyFileVersionLockReports()
        {
            // Reads the key file version report table. Key files themselves are not read.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteKeyFileVersionLockReport, DigitalKey.Model.Reports.KeyFileVersionLockReport, ReportCollection<DigitalKey.Model.Reports.KeyFileVersionLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.LockedLockReport>> GetAllUnsynchronizedLockedLockReports()
        {
            // Reads SQLiteLockedLockReport. Unlocked reports have their own getter below.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteLockedLockReport, DigitalKey.Model.Reports.LockedLockReport, ReportCollection<DigitalKey.Model.Reports.LockedLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.SoftwareVersionLockReport>> GetAllUnsynchronizedSoftwareVersionLockReports()
        {
            // Reads the software version report table, separately from the bootloader version
            // table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteSoftwareVersionLockReport, DigitalKey.Model.Reports.SoftwareVersionLockReport, ReportCollection<DigitalKey.Model.Reports.SoftwareVersionLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.UnlockedLockReport>> GetAllUnsynchronizedUnlockedLockReports()
        {
            // Reads SQLiteUnlockedLockReport through the base helper.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteUnlockedLockReport, DigitalKey.Model.Reports.UnlockedLockReport, ReportCollection<DigitalKey.Model.Reports.UnlockedLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.UploadLogFileLockReport>> GetAllUnsynchronizedUploadLogFileLockReports()
        {
            // Reads the upload log file report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteUploadLogFileLockReport, DigitalKey.Model.Reports.UploadLogFileLockReport, ReportCollection<DigitalKey.Model.Reports.UploadLogFileLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.UploadCountersLockReport>> GetAllUnsynchronizedUploadCountersLockReports()
        {
            // Reads the upload counters report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteUploadCountersLockReport, DigitalKey.Model.Reports.UploadCountersLockReport, ReportCollection<DigitalKey.Model.Reports.UploadCountersLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.UploadLockDataLockReport>> GetAllUnsynchronizedUploadLockDataLockReports()
        {
            // Reads the upload lock data report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteUploadLockDataLockReport, DigitalKey.Model.Reports.UploadLockDataLockReport, ReportCollection<DigitalKey.Model.Reports.UploadLockDataLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.UploadParametersLockReport>> GetAllUnsynchronizedUploadParametersLockReports()
        {
            // Reads the upload parameters report table. Lock parameter rows are not read.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteUploadParametersLockReport, DigitalKey.Model.Reports.UploadParametersLockReport, ReportCollection<DigitalKey.Model.Reports.UploadParametersLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.UploadSeedsLockReport>> GetAllUnsynchronizedUploadSeedsLockReports()
        {
            // Reads the upload seeds report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteUploadSeedsLockReport, DigitalKey.Model.Reports.UploadSeedsLockReport, ReportCollection<DigitalKey.Model.Reports.UploadSeedsLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.WentLockReport>> GetAllUnsynchronizedWentLockReports()
        {
            // Reads SQLiteWentLockReport, separately from the arrived reports.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteWentLockReport, DigitalKey.Model.Reports.WentLockReport, ReportCollection<DigitalKey.Model.Reports.WentLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.PassthruUsedLockReport>> GetAllUnsynchronizedPassthruUsedLockReports()
        {
            // Reads the online passthru used report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLitePassthruUsedLockReport, DigitalKey.Model.Reports.PassthruUsedLockReport, ReportCollection<DigitalKey.Model.Reports.PassthruUsedLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.OfflinePassthruUsedLockReport>> GetAllUnsynchronizedOfflinePassthruUsedLockReports()
        {
            // Reads the offline passthru used report table, not the offline passthru code table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteOfflinePassthruUsedLockReport, DigitalKey.Model.Reports.OfflinePassthruUsedLockReport, ReportCollection<DigitalKey.Model.Reports.OfflinePassthruUsedLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.IsBatteryPoweredLockReport>> GetAllUnsynchronizedIsBatteryPoweredLockReports()
        {
            // Reads the is battery powered report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteIsBatteryPoweredLockReport, DigitalKey.Model.Reports.IsBatteryPoweredLockReport, ReportCollection<DigitalKey.Model.Reports.IsBatteryPoweredLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.TemperatureValueLockReport>> GetAllUnsynchronizedTemperatureValueLockReports()
        {
            // Reads the temperature value report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteTemperatureValueLockReport, DigitalKey.Model.Reports.TemperatureValueLockReport, ReportCollection<DigitalKey.Model.Reports.TemperatureValueLockReport>>();
        }
        internal async Task<ReportCollection<DigitalKey.Model.Reports.RequiresLiftedDoorHandleBeforeLockingLockReport>> GetAllUnsynchronizedRequiresLiftedDoorHandleBeforeLockingLockReport()
        {
            // Reads the door handle report table through the same base helper.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteRequiresLiftedDoorHandleBeforeLockingLockReport, DigitalKey.Model.Reports.RequiresLiftedDoorHandleBeforeLockingLockReport, ReportCollection<DigitalKey.Model.Reports.RequiresLiftedDoorHandleBeforeLockingLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.SoftwareUpdateStartedLockReport>> GetAllUnsynchronizedSoftwareUpdateStartedLockReport()
        {
            // Reads the software update started table. Ended and aborted reports come from the
            // next two getters.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteSoftwareUpdateStartedLockReport, DigitalKey.Model.Reports.SoftwareUpdateStartedLockReport, ReportCollection<DigitalKey.Model.Reports.SoftwareUpdateStartedLockReport>>();
        }
        internal async Task<ReportCollection<DigitalKey.Model.Reports.SoftwareUpdateEndedLockReport>> GetAllUnsynchronizedSoftwareUpdateEndedLockReport()
        {
            // Reads the software update ended table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteSoftwareUpdateEndedLockReport, DigitalKey.Model.Reports.SoftwareUpdateEndedLockReport, ReportCollection<DigitalKey.Model.Reports.SoftwareUpdateEndedLockReport>>();
        }
        internal async Task<ReportCollection<DigitalKey.Model.Reports.SoftwareUpdateAbortedLockReport>> GetAllUnsynchronizedSoftwareUpdateAbortedLockReport()
        {
            // Reads the software update aborted table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteSoftwareUpdateAbortedLockReport, DigitalKey.Model.Reports.SoftwareUpdateAbortedLockReport, ReportCollection<DigitalKey.Model.Reports.SoftwareUpdateAbortedLockReport>>();
        }
        internal async Task<ReportCollection<DigitalKey.Model.Reports.B3FotaFirmwareAppliedLockReport>> GetAllUnsynchronizedB3FotaFirmwareAppliedLockReport()
        {
            // Reads the firmware applied report table. Firmware file rows are not read.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteB3FotaFirmwareAppliedLockReport, DigitalKey.Model.Reports.B3FotaFirmwareAppliedLockReport, ReportCollection<DigitalKey.Model.Reports.B3FotaFirmwareAppliedLockReport>>();
        }
        internal async Task<ReportCollection<DigitalKey.Model.Reports.B3FotaSessionEndedLockReport>> GetAllUnsynchronizedB3FotaSessionEndedLockReport()
        {
            // Reads the session ended report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteB3FotaSessionEndedLockReport, DigitalKey.Model.Reports.B3FotaSessionEndedLockReport, ReportCollection<DigitalKey.Model.Reports.B3FotaSessionEndedLockReport>>();
        }
        internal async Task<ReportCollection<DigitalKey.Model.Reports.B3FotaSupportedLockReport>> GetAllUnsynchronizedB3FotaSupportedLockReport()
        {
            // Reads the supported report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteB3FotaSupportedLockReport, DigitalKey.Model.Reports.B3FotaSupportedLockReport, ReportCollection<DigitalKey.Model.Reports.B3FotaSupportedLockReport>>();
        }

        internal async Task<ReportCollection<DigitalKey.Model.Reports.BootloaderVersionLockReport>> GetAllUnsynchronizedBootloaderVersionLockReport()
        {
            // Reads the bootloader version report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteBootloaderVersionLockReport, DigitalKey.Model.Reports.BootloaderVersionLockReport, ReportCollection<DigitalKey.Model.Reports.BootloaderVersionLockReport>>();
        }
        internal async Task<ReportCollection<DigitalKey.Model.Reports.MeasuringEnergyCostSupportedLockReport>> GetAllUnsynchronizedMeasuringEnergyCostSupportedLockReport()
        {
            // Reads the measuring energy cost supported report table.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteMeasuringEnergyCostSupportedLockReport, DigitalKey.Model.Reports.MeasuringEnergyCostSupportedLockReport, ReportCollection<DigitalKey.Model.Reports.MeasuringEnergyCostSupportedLockReport>>();
        }
        internal async Task<ReportCollection<DigitalKey.Model.Reports.BatteryResistorSupportedLockReport>> GetAllUnsynchronizedBatteryResistorSupportedLockReport()
        {
            // Reads the battery resistor supported report table, the last report table
            // ClearDatabase empties.
            return await FindAndExtractUnsubmittedReports<Model.SQLite.Reports.SQLiteBatteryResistorSupportedLockReport, DigitalKey.Model.Reports.BatteryResistorSupportedLockReport, ReportCollection<DigitalKey.Model.Reports.BatteryResistorSupportedLockReport>>();
        }

        #endregion
    }
}
