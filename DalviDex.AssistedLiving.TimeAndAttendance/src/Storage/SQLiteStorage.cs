/*
 * Keeps time and attendance data in a local SQLite store, building on a base storage object that
 * is handed to the parent class and reached through the inherited storage field. Each method pairs
 * a model type with its SQLite row type, such as Service with SQLiteService, and passes the read
 * or write to that storage. Reads either match on a row field through a predicate or look up by an
 * id passed straight to the storage. Writes insert or update items one at a time, in list order.
 * Initialize also keeps a version string in the preferences store.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.Storage.SQLite;
using SharedCore.Logging;
using SharedCore.Storage.BaseSQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model;
using System.Collections.Generic;
using System.Linq;
using System;
using SharedCore.Device;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage
{
    /// <summary>
    /// SQLite storage for TimeAndAttendance
    /// </summary>
    internal partial class SQLiteStorage : DigitalKey.Storage.SQLiteStorage
    {
        /// <summary>
        /// Tag passed to every Logger call in this class, so its log lines can be filtered
        /// together.
        /// </summary>
        private const string DEBUG_TAG = "SQLiteStorage";

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLiteStorage"/> class.
        /// </summary>
        /// <param name="baseSQLiteStorage">Base SQLite storage</param>
        public SQLiteStorage(IBaseSQLiteStorage baseSQLiteStorage) : base(baseSQLiteStorage)
        {
            // The storage field is inherited and set by the base constructor, so it is already
            // available here for logging whether the store is encrypted.
            Logger.Debug(DEBUG_TAG, $"Creating TimeAndAttendance storage. UseEncryption={this.storage.IsEncrypted}");
        }

        /// <summary>
        /// Only reconciles the stored version preference and touches no table. It finishes
        /// synchronously and always returns a completed task holding true.
        /// </summary>
        internal Task<bool> Initialize()
        {
            // An empty string is the fallback when nothing is stored yet. The third argument picks
            // the preferences group, and Set below must use the same group to update this entry.
            string storageVersion = SharedEssentials.GetPreferences.Get("StorageVersion", string.Empty, "TellaRenStorage");

            if (string.IsNullOrEmpty(storageVersion) == false && storageVersion != "1.23.0.1")
            {
                Logger.Info(DEBUG_TAG, $"Fetched DB version ({storageVersion}) is different from this build's DB version (1.23.0.1)");
                SharedEssentials.GetPreferences.Set("StorageVersion", "1.23.0.1", "TellaRenStorage");
            }

            return Task.FromResult(true);
        }

        #region TellaRen DB

        /// <summary>
        /// Delegates entirely to ClearCacheData, so both methods clear exactly the same data.
        /// </summary>
        internal async Task<bool> ClearDatabase()
        {
            await this.ClearCacheData();

            return true;
        }

        internal async Task<bool> ClearCacheData()
        {
            // The NFC tag table is the only table emptied here. Services, tasks, categories,
            // workshifts and activities stay stored.
            await this.storage.ClearTable<SQLiteNFCTag, NFCTag>();

            return true;
        }

        internal Task<NFCTag> GetNFCTagByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting NFCTag by ObjectId {id}");

            // The predicate filters on a field of the SQLite row type, not the model type. The row
            // returned when no tag or several tags match is decided by the storage.
            return this.storage.FindAndExtractObject<SQLiteNFCTag, NFCTag>(tag => tag.ObjectId == id);
        }

        internal Task<NFCTag> GetNFCTagForClient(string clientId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting NFCTag for Client {clientId}");

            return this.storage.FindAndExtractObject<SQLiteNFCTag, NFCTag>(tag => tag.ClientId == clientId);
        }

        internal Task<NFCTag> GetNFCTagBySerialnumber(string serialnumber)
        {
            Logger.Debug(DEBUG_TAG, $"Getting NFCTag by serialnumber {serialnumber}");

            return this.storage.FindAndExtractObject<SQLiteNFCTag, NFCTag>(tag => tag.SerialNumber == serialnumber);
        }

        internal Task<NFCTag> GetNFCTagByDeviceAddress(string deviceAddress)
        {
            // The log text says Identifier, but the match is on the DeviceAddress field.
            Logger.Debug(DEBUG_TAG, $"Getting NFCTag by Identifier {deviceAddress}");

            return this.storage.FindAndExtractObject<SQLiteNFCTag, NFCTag>(tag => tag.DeviceAddress == deviceAddress);
        }

        /// <summary>
        /// Items are written one after another, each awaited before the next. An empty list writes
        /// nothing and still returns true, and a null list throws before any write. If a write
        /// fails, the exception propagates and items already written are not undone here.
        /// </summary>
        internal async Task<bool> StoreServices(List<Service> services)
        {
            foreach (var item in services) await this.storage.InsertOrUpdateObject<SQLiteService, Service>(item);
            return true;
        }

        internal Task<Service> GetServiceById(string serviceId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting service for id {serviceId}");

            // Uses the overload that takes the id directly rather than a predicate on ObjectId,
            // unlike GetNFCTagByObjectId.
            return this.storage.FindAndExtractObject<SQLiteService, Service>(serviceId);
        }

        internal Task<ServiceCollection> GetAllServices()
        {
            Logger.Debug(DEBUG_TAG, $"Getting all services");

            // With no predicate, every stored service row is read and gathered into a
            // ServiceCollection.
            return this.storage.FindAndExtractObjects<SQLiteService, Service, ServiceCollection>();
        }

        internal async Task<bool> StoreResourceTasks(List<ResourceTask> resourceTasks)
        {
            foreach (var item in resourceTasks) await this.storage.InsertOrUpdateObject<SQLiteResourceTask, ResourceTask>(item);
            return true;
        }

        internal Task<ResourceTask> GetResourceTaskById(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting ResourceTask for id {id}");

            return this.storage.FindAndExtractObject<SQLiteResourceTask, ResourceTask>(id);
        }

        internal Task<ResourceTaskCollection> GetAllResourceTasks()
        {
            Logger.Debug(DEBUG_TAG, $"Getting all ResourceTasks");

            return this.storage.FindAndExtractObjects<SQLiteResourceTask, ResourceTask, ResourceTaskCollection>();
        }

        internal async Task<bool> StoreResourceTaskCategories(List<ResourceTaskCategory> resourceTaskCategories)
        {
            foreach (var item in resourceTaskCategories) await this.storage.InsertOrUpdateObject<SQLiteResourceTaskCategory, ResourceTaskCategory>(item);
            return true;
        }

        internal Task<ClientOrderedServiceMappingCollection> GetClientOrderedServiceMappingsByClientId(string clientId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting Client OrderedServices mappings");

            // Returns only the mappings whose ClientId equals the given id. A client with none
            // gets whatever empty result the storage produces.
            return this.storage.FindAndExtractObjects<SQLiteClientOrderedServiceMapping, ClientOrderedServiceMapping, ClientOrderedServiceMappingCollection>(map => map.ClientId == clientId);
        }

        /// <summary>
        /// Removes the mappings one by one in list order, awaiting each removal before starting the
        /// next. A failure stops the loop and leaves earlier removals in place.
        /// </summary>
        internal async Task<bool> RemoveClientOrderedServiceMappings(List<ClientOrderedServiceMapping> orderdServiceMappings)
        {
            foreach (var om in orderdServiceMappings)
            {
                await this.RemoveClientOrderedServiceMapping(om);
            }
            return true;
        }

        internal async Task<bool> StoreServiceCategories(List<ServiceCategory> serviceCategories)
        {
            foreach (var item in serviceCategories) await this.storage.InsertOrUpdateObject<SQLiteServiceCategory, ServiceCategory>(item);
            return true;
        }

        internal async Task<bool> StoreSpecifiedTimeCategories(List<SpecifiedTimeCategory> specifiedTimeCategories)
        {
            foreach (var item in specifiedTimeCategories) await this.storage.InsertOrUpdateObject<SQLiteSpecifiedTimeCategory, SpecifiedTimeCategory>(item);
            return true;
        }

        internal Task<SpecifiedTimeCategory> GetSpecifiedTimeCategoryById(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting SpecifiedTimeCategory by id {id}");

            // Matches on ObjectId through a predicate, although GetResourceTaskById looks up by
            // passing the id directly.
            return this.storage.FindAndExtractObject<SQLiteSpecifiedTimeCategory, SpecifiedTimeCategory>(specifiedTimeCategory => specifiedTimeCategory.ObjectId == id);
        }

        internal Task<SpecifiedTimeCategoryCollection> GetAllSpecifiedTimeCategories()
        {
            Logger.Debug(DEBUG_TAG, $"Getting all SpecifiedTimeCategories");

            return this.storage.FindAndExtractObjects<SQLiteSpecifiedTimeCategory, SpecifiedTimeCategory, SpecifiedTimeCategoryCollection>();
        }

        internal Task<PerformedSpecifiedTime> GetPerformedSpecifiedTimeById(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting SpecifiedTime by id {id}");

            return this.storage.FindAndExtractObject<SQLitePerformedSpecifiedTime, PerformedSpecifiedTime>(specifiedTime => specifiedTime.ObjectId == id);
        }

        internal Task<PerformedSpecifiedTimeCollection> GetPerformedSpecifiedTimesByPerformedClientActivityId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting SpecifiedTime for ClientActivityId {id}");

            // Collects every performed specified time linked to one performed client activity
            // through its PerformedClientActivityId.
            return this.storage.FindAndExtractObjects<SQLitePerformedSpecifiedTime, PerformedSpecifiedTime, PerformedSpecifiedTimeCollection>(specifiedTime => specifiedTime.PerformedClientActivityId == id);
        }

        /// <summary>
        /// Stores a single workshift, unlike the list-based Store methods. It returns true once the
        /// insert-or-update completes, and any failure surfaces as an exception.
        /// </summary>
        internal async Task<bool> StorePlannedWorkshift(PlannedWorkshift plannedWorkshift)
        {
            await this.storage.InsertOrUpdateObject<SQLitePlannedWorkshift, PlannedWorkshift>(plannedWorkshift);
            return true;
        }

        internal async Task<PlannedWorkshiftCollection> GetPlannedWorkshiftsByResourceId(string resourceId)
        {
            // Compares with Equals on the stored ResourceId, while the other predicates in this
            // class use ==. It does not log, unlike most readers here.
            return await this.storage.FindAndExtractObjects<SQLitePlannedWorkshift, PlannedWorkshift, PlannedWorkshiftCollection>(plannedWorkshift => plannedWorkshift.ResourceId.Equals(resourceId));
        }

        /// <summary>
        /// Returns a single workshift matched on ObjectId, even though the method name is plural.
        /// </summary>
        internal Task<PlannedWorkshift> GetPlannedWorkshiftsById(string plannedWorkshiftId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting planned workshifts by id {plannedWorkshiftId}");

            return this.storage.FindAndExtractObject<SQLitePlannedWorkshift, PlannedWorkshift>(workshift => workshift.ObjectId == plannedWorkshiftId);
        }

        internal Task<PlannedWorkshiftCollection> GetAllPlannedWorkshifts()
        {
            Logger.Debug(DEBUG_TAG, $"Getting all planned workshifts");

            return this.storage.FindAndExtractObjects<SQLitePlannedWorkshift, PlannedWorkshift, PlannedWorkshiftCollection>();
        }

        internal Task<PlannedClientActivity> GetPlannedClientActivityById(string plannedClientActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting planned client activity by Id {plannedClientActivityId}");

            return this.storage.FindAndExtractObject<SQLitePlannedClientActivity, PlannedClientActivity>(plannedClientActivityId);
        }

        internal Task<PlannedClientActivityCollection> GetPlannedClientActivitiesByPlannedWorkshiftId(string plannedWorkshiftId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting planned client activities by planned workshift id {plannedWorkshiftId}");

            // The planned workshift id is matched against each activity's WorkshiftId field.
            return this.storage.FindAndExtractObjects<SQLitePlannedClientActivity, PlannedClientActivity, PlannedClientActivityCollection>(activity => activity.WorkshiftId == plannedWorkshiftId);
        }

        internal Task<PlannedResourceActivity> GetPlannedResourceActivityById(string plannedResourceActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting planned resource activity by Id {plannedResourceActivityId}");
            return this.storage.FindAndExtractObject<SQLitePlannedResourceActivity, PlannedResourceActivity>(plannedResourceActivityId);
        }

        internal async Task<PlannedResourceActivityCollection> GetPlannedResourceActivitiesByPlannedWorkshiftId(string plannedWorkshiftId)
        {
            // Awaits inside an async method instead of returning the task directly as the sibling
            // by-id reader does. The caller gets the same collection either way.
            return await this.storage.FindAndExtractObjects<SQLitePlannedResourceActivity, PlannedResourceActivity, PlannedResourceActivityCollection>
                (plannedResourceActivity => plannedResourceActivity.WorkshiftId.Equals(plannedWorkshiftId));
        }

        #endregion
    }
}
