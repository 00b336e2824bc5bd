using System.Threading.Tasks;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.Storage.SQLite;
using SharedCore.Logging;
using SharedCore.Storage.BaseSQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model;
using System.Collections.Generic;
using SharedCore.Repositories.SQLiteRepositories;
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
        private const string DEBUG_TAG = "SQLiteStorage";

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLiteStorage"/> class.
        /// </summary>
        /// <param name="baseSQLiteStorage">Base SQLite storage</param>
        public SQLiteStorage(IBaseSQLiteStorage baseSQLiteStorage) : base(baseSQLiteStorage)
        {
            Logger.Debug(DEBUG_TAG, $"Creating TimeAndAttendance storage. UseEncryption={this.storage.IsEncrypted}");
        }

        /// <summary>
        /// Only records the version in preferences and never migrates or clears tables, so the
        /// returned task is always already completed with true.
        /// </summary>
        internal Task<bool> Initialize()
        {
            // Key and shared name must match the ones used wherever else the storage version is
            // read, or the comparison below always sees an empty value.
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
        /// Currently clears exactly what ClearCacheData clears; any table added to ClearCacheData
        /// is cleared here too.
        /// </summary>
        internal async Task<bool> ClearDatabase()
        {
            await this.ClearCacheData();

            return true;
        }

        /// <summary>
        /// Only the NFC tag table is emptied; services, tasks, categories, workshifts, activities
        /// and recorded times stay in the database.
        /// </summary>
        internal async Task<bool> ClearCacheData()
        {
            await this.storage.DeleteAllAsync<SQLiteNFCTag>();

            return true;
        }

        /// <summary>
        /// Rows whose key already exists are replaced, so storing the same tag collection twice
        /// leaves one row per tag rather than duplicates.
        /// </summary>
        internal async Task<bool> StoreNFCTags(NFCTagCollection nfcTags)
        {
            await this.storage.ReplaceInsertAllAsync(nfcTags);
            return true;
        }

        internal Task<NFCTag> GetNFCTagByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting NFCTag by ObjectId {id}");

            // Returns a single tag for the ObjectId; if several rows matched, which one comes back
            // is decided by FindAndExtractObject.
            return this.storage.FindAndExtractObject<SQLiteNFCTag, NFCTag>(map => map.ObjectId == id);
        }

        internal Task<NFCTag> GetNFCTagForClient(string clientId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting NFCTag for Client {clientId}");

            // Lookup by client rather than tag key; a client with more than one stored tag still
            // yields only one.
            return this.storage.FindAndExtractObject<SQLiteNFCTag, NFCTag>(map => map.ClientId == clientId);
        }

        internal Task<NFCTag> GetNFCTagBySerialnumber(string serialnumber)
        {
            Logger.Debug(DEBUG_TAG, $"Getting NFCTag by serialnumber {serialnumber}");

            return this.storage.FindAndExtractObject<SQLiteNFCTag, NFCTag>(map => map.SerialNumber == serialnumber);
        }

        internal Task<NFCTag> GetNFCTagByDeviceAddress(string deviceAddress)
        {
            Logger.Debug(DEBUG_TAG, $"Getting NFCTag by Identifier {deviceAddress}");

            return this.storage.FindAndExtractObject<SQLiteNFCTag, NFCTag>(map => map.DeviceAddress == deviceAddress);
        }

        internal async Task<bool> StoreServices(List<Service> services)
        {
            await this.storage.ReplaceInsertAllAsync(services);
            return true;
        }

        internal Task<Service> GetServiceById(string serviceId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting service for id {serviceId}");

            // Looks up by the table's key value directly instead of by a predicate on ObjectId, as
            // the specified time lookups below do.
            return this.storage.FindAndExtractObject<SQLiteService, Service>(serviceId);
        }

        internal Task<ServiceCollection> GetAllServices()
        {
            Logger.Debug(DEBUG_TAG, $"Getting all services");

            return this.storage.FindAndExtractObjects<SQLiteService, Service, ServiceCollection>();
        }

        internal async Task<bool> StoreResourceTasks(List<ResourceTask> resourceTasks)
        {
            await this.storage.ReplaceInsertAllAsync(resourceTasks);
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
            await this.storage.ReplaceInsertAllAsync(resourceTaskCategories);
            return true;
        }

        internal Task<ClientOrderedServiceMappingCollection> GetClientOrderedServiceMappingsByClientId(string clientId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting Client OrderedServices mappings");

            // An unknown or null clientId yields whatever FindAndExtractObjects returns for no
            // matches, not an exception from this method.
            return this.storage.FindAndExtractObjects<SQLiteClientOrderedServiceMapping, ClientOrderedServiceMapping, ClientOrderedServiceMappingCollection>(map => map.ClientId == clientId);
        }

        internal async Task<bool> StoreClientOrderedServiceMappings(List<ClientOrderedServiceMapping> orderdServiceMappings)
        {
            await this.storage.ReplaceInsertAllAsync(orderdServiceMappings);
            return true;
        }

        internal async Task<bool> RemoveClientOrderedServiceMapping(ClientOrderedServiceMapping mapping)
        {
            // The domain mapping is cast to its SQLite row type so the delete targets the mapping
            // table; the row is identified by the key carried over by that conversion.
            await this.storage.DeleteAsync((SQLiteClientOrderedServiceMapping)mapping);
            return true;
        }

        /// <summary>
        /// Deletes one mapping per awaited call in list order, not in one batch; if one delete
        /// throws, earlier ones stay deleted and later ones are not attempted.
        /// </summary>
        internal async Task<bool> RemoveClientOrderedServiceMappings(List<ClientOrderedServiceMapping> orderdServiceMappings)
        {
            // An empty list deletes nothing and still returns true.
            foreach (var om in orderdServiceMappings)
            {
                await this.RemoveClientOrderedServiceMapping(om);
            }
            return true;
        }

        internal async Task<bool> StoreServiceCategories(List<ServiceCategory> serviceCategories)
        {
            await this.storage.ReplaceInsertAllAsync(serviceCategories);
            return true;
        }

        internal async Task<bool> StoreSpecifiedTimeCategories(List<SpecifiedTimeCategory> specifiedTimeCategories)
        {
            await this.storage.ReplaceInsertAllAsync(specifiedTimeCategories);
            return true;
        }

        internal Task<SpecifiedTimeCategory> GetSpecifiedTimeCategoryById(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting SpecifiedTimeCategory by id {id}");

            return this.storage.FindAndExtractObject<SQLiteSpecifiedTimeCategory, SpecifiedTimeCategory>(specifiedTimeCategory => specifiedTimeCategory.ObjectId == id);
        }

        internal Task<SpecifiedTimeCategoryCollection> GetAllSpecifiedTimeCategories()
        {
            Logger.Debug(DEBUG_TAG, $"Getting all SpecifiedTimeCategories");

            return this.storage.FindAndExtractObjects<SQLiteSpecifiedTimeCategory, SpecifiedTimeCategory, SpecifiedTimeCategoryCollection>();
        }

        internal async Task<bool> StorePerformedSpecifiedTime(PerformedSpecifiedTime specifiedTime)
        {
            // Replace-insert makes this both the create and the update path for a recorded time.
            await this.storage.ReplaceInsertAsync((SQLitePerformedSpecifiedTime)specifiedTime);
            return true;
        }

        internal Task<PerformedSpecifiedTime> GetPerformedSpecifiedTimeById(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting SpecifiedTime by id {id}");

            return this.storage.FindAndExtractObject<SQLitePerformedSpecifiedTime, PerformedSpecifiedTime>(specifiedTime => specifiedTime.ObjectId == id);
        }

        internal Task<PerformedSpecifiedTimeCollection> GetPerformedSpecifiedTimesByPerformedClientActivityId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting SpecifiedTime for ClientActivityId {id}");

            return this.storage.FindAndExtractObjects<SQLitePerformedSpecifiedTime, PerformedSpecifiedTime, PerformedSpecifiedTimeCollection>(specifiedTime => specifiedTime.PerformedClientActivityId == id);
        }

        /// <summary>
        /// Returns true whether or not any row matched the id.
        /// </summary>
        internal async Task<bool> RemovePerformedSpecifiedTimeById(string id)
        {
            await this.storage.DeleteByConditionAsync<SQLitePerformedSpecifiedTime>(a => a.ObjectId == id);
            return true;
        }

        /// <summary>
        /// Returns the number of deleted rows, so zero means no times were recorded for that
        /// activity.
        /// </summary>
        internal async Task<int> RemovePerformedSpecifiedTimesByPerformedClientActivityId(string id)
        {
            return await this.storage.DeleteByConditionAsync<SQLitePerformedSpecifiedTime>(a => a.PerformedClientActivityId == id);
        }

        internal async Task<bool> StorePlannedWorkshift(PlannedWorkshift plannedWorkshift)
        {
            await this.storage.ReplaceInsertAsync((SQLitePlannedWorkshift)plannedWorkshift);
            return true;
        }

        internal async Task<PlannedWorkshiftCollection> GetPlannedWorkshiftsByResourceId(string resourceId)
        {
            // Equals is called on the stored ResourceId, unlike the == comparisons used elsewhere
            // in this class, so a row with a null ResourceId behaves differently here if the
            // predicate is evaluated in memory.
            return await this.storage.FindAndExtractObjects<SQLitePlannedWorkshift, PlannedWorkshift, PlannedWorkshiftCollection>(plannedWorkshift => plannedWorkshift.ResourceId.Equals(resourceId));
        }

        /// <summary>
        /// Despite the plural name, returns at most one workshift, matched by ObjectId.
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

        /// <summary>
        /// Removes only the workshift row; its planned client and resource activities are removed
        /// through their own methods.
        /// </summary>
        internal async Task<bool> RemovePlannedWorkshiftById(string plannedWorkshiftId)
        {
            await this.storage.DeleteByConditionAsync<SQLitePlannedWorkshift>(plannedWorkshift => plannedWorkshift.ObjectId == plannedWorkshiftId);
            return true;
        }

        internal async Task<bool> StorePlannedClientActivity(PlannedClientActivity plannedClientActivity)
        {
            // Replace-insert makes this both the create and the update path for a planned client
            // activity.
            await this.storage.ReplaceInsertAsync((SQLitePlannedClientActivity)plannedClientActivity);
            return true;
        }

        internal Task<PlannedClientActivity> GetPlannedClientActivityById(string plannedClientActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting planned client activity by Id {plannedClientActivityId}");

            return this.storage.FindAndExtractObject<SQLitePlannedClientActivity, PlannedClientActivity>(plannedClientActivityId);
        }

        internal Task<PlannedClientActivityCollection> GetPlannedClientActivitiesByPlannedWorkshiftId(string plannedWorkshiftId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting planned client activities by planned workshift id {plannedWorkshiftId}");

            return this.storage.FindAndExtractObjects<SQLitePlannedClientActivity, PlannedClientActivity, PlannedClientActivityCollection>(activity => activity.WorkshiftId == plannedWorkshiftId);
        }

        /// <summary>
        /// Comments belonging to this activity are not removed here;
        /// RemoveAllPlannedClientActivityCommentsByPlannedClientActivityId does that.
        /// </summary>
        internal async Task<bool> RemovePlannedClientActivityById(string id)
        {
            await this.storage.DeleteByConditionAsync<SQLitePlannedClientActivity>(a => a.ObjectId == id);
            return true;
        }

        internal async Task<bool> StorePlannedResourceActivity(PlannedResourceActivity plannedResourceActivity)
        {
            await this.storage.ReplaceInsertAsync((SQLitePlannedResourceActivity)plannedResourceActivity);
            return true;
        }

        internal Task<PlannedResourceActivity> GetPlannedResourceActivityById(string plannedResourceActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"Getting planned resource activity by Id {plannedResourceActivityId}");
            return this.storage.FindAndExtractObject<SQLitePlannedResourceActivity, PlannedResourceActivity>(plannedResourceActivityId);
        }

        internal async Task<PlannedResourceActivityCollection> GetPlannedResourceActivitiesByPlannedWorkshiftId(string plannedWorkshiftId)
        {
            // Like the workshift lookup by resource, this calls Equals on the stored WorkshiftId
            // rather than comparing with ==.
            return await this.storage.FindAndExtractObjects<SQLitePlannedResourceActivity, PlannedResourceActivity, PlannedResourceActivityCollection>
                (plannedResourceActivity => plannedResourceActivity.WorkshiftId.Equals(plannedWorkshiftId));
        }

        internal async Task<bool> RemovePlannedResourceActivityById(string id)
        {
            await this.storage.DeleteByConditionAsync<SQLitePlannedResourceActivity>(a => a.ObjectId == id);
            return true;
        }

        /// <summary>
        /// Returns the number of deleted comments; zero when the activity had none.
        /// </summary>
        internal async Task<int> RemoveAllPlannedClientActivityCommentsByPlannedClientActivityId(string plannedClientActivityId)
        {
            return await this.storage.DeleteByConditionAsync<SQLitePlannedClientActivityComment>(comment => comment.PlannedClientActivityId == plannedClientActivityId);
        }

        #endregion
    }
}
