/*
 * Gives the assisted-living code typed access to a local SQLite database through an inherited
 * storage handle. Every method names a SQLite row type and a domain model type, plus a collection
 * type for multi-row reads. It then passes an object id, a lambda predicate or a collection to
 * that shared handle, which converts between rows and models. Store methods upsert one object or
 * bulk-insert many, Get methods look up by id or filter, and Remove methods delete by id or
 * predicate. Initialize checks a saved storage version, and the two clear methods empty either
 * every table or a subset.
 */
using SharedCore.Storage.BaseSQLite;
using System.Threading.Tasks;
using SharedCore.Device;
using SharedCore.Logging;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Storage.SQLite.Model;
using System.Collections.Generic;
using System.Linq;
using System;
using DalviDex.AssistedLiving.Storage.SQLite.Model.Reports;

namespace DalviDex.AssistedLiving.Storage
{
    public class SQLiteStorage : SQLite.AbstractAssistedLivingStorage
    {
        /// <summary>
        /// Compared in Initialize with the version string saved in preferences; a saved value that
        /// differs from this one is overwritten with it.
        /// </summary>
        public const string SQLITE_DB_VERSION = "1.23.0.1";

        public const string DATABASE_FILENAME = "contents.db3";

        /// <summary>
        /// Tag passed with every Logger call in this class so its log lines can be filtered
        /// together.
        /// </summary>
        const string DEBUG_TAG = "SQLiteStorage";

        /// <summary>
        /// The storage field logged here, and used by every method below, is not declared in this
        /// class but inherited, and the base constructor receives the shared storage object first.
        /// </summary>
        public SQLiteStorage(IBaseSQLiteStorage baseSQLiteStorage) : base(baseSQLiteStorage)
        {
            Logger.Debug(DEBUG_TAG, $"Creating AssistedLiving storage. UseEncryption={storage.IsEncrypted}");
        }

        /// <summary>
        /// Reads the StorageVersion preference from the TellaRenStorage group, with an empty string
        /// as the default. Only a non-empty value that differs from SQLITE_DB_VERSION triggers the
        /// log line and an overwrite: a string saved by another build is replaced with this build's
        /// value, while an empty value is left unset. No table is touched here, and the returned
        /// task is already completed with true.
        /// </summary>
        internal Task<bool> Initialize()
        {
            var currentStorageVersion = SharedCore.Device.SharedEssentials.GetPreferences
                .Get("StorageVersion", string.Empty, "TellaRenStorage");

            if (!string.IsNullOrEmpty(currentStorageVersion) && currentStorageVersion != SQLITE_DB_VERSION)
            {
                Logger.Info(DEBUG_TAG, $"Fetched DB version ({currentStorageVersion}) is different from this build's DB version ({SQLITE_DB_VERSION})");
                SharedCore.Device.SharedEssentials.GetPreferences.Set("StorageVersion", SQLITE_DB_VERSION, "TellaRenStorage");
            }
            
            return Task.FromResult(true);
        }

        /// <summary>
        /// Empties all seventeen tables, including the client convenience-list mappings and the
        /// four report tables that ClearCacheData keeps. The awaits run one after another, so an
        /// exception from any ClearTable call stops the sequence before later tables are cleared,
        /// and true is returned only after every call has completed.
        /// </summary>
        internal async Task<bool> ClearDatabase()
        {
            await storage.ClearTable<SQLiteClient, DalviDex.AssistedLiving.Model.Client>();
            await storage.ClearTable<SQLiteClientComment, ClientComment>();
            await storage.ClearTable<SQLiteClientConvenienceListMapping, ClientConvenienceListMapping>();
            await storage.ClearTable<SQLiteClientAddress, ClientAddress>();
            await storage.ClearTable<SQLiteClientPhoneNumber, ClientPhoneNumber>();
            await storage.ClearTable<SQLiteGroup, Group>();
            await storage.ClearTable<SQLiteGroupClientMapping, GroupClientMapping>();
            await storage.ClearTable<SQLiteGroupResourceMapping, GroupResourceMapping>();
            await storage.ClearTable<SQLiteOrganization, DalviDex.AssistedLiving.Model.Organization>();
            await storage.ClearTable<SQLiteResource, DalviDex.AssistedLiving.Model.Resource>();
            await storage.ClearTable<SQLiteResourceOrganizationMapping, ResourceOrganizationMapping>();
            await storage.ClearTable<SQLiteClientMessage, DalviDex.AssistedLiving.Model.ClientMessage>();
            await storage.ClearTable<SQLiteClientMessageReadBy, ClientMessageReadBy>();
            await storage.ClearTable<SQLiteAppVersionReport, AppVersionReport>();
            await storage.ClearTable<SQLiteResourceLoggedInOfflineReport, ResourceLoggedInOfflineReport>();
            await storage.ClearTable<SQLiteResourceLoggedOutOfflineReport, ResourceLoggedOutOfflineReport>();
            await storage.ClearTable<SQLiteClientInformaionViewedReport, ClientInformaionViewedReport>();
            return true;
        }

        /// <summary>
        /// Used to clear out table that contains cache of available items. 
        /// Intended use is when a user tries to reload the lists of available values, e.g. clients and resources.
        /// </summary>
        internal async Task<bool> ClearCacheData()
        {
            // Clears twelve tables: clients and their details, groups, organizations, resources
            // and messages. Convenience-list mappings and all four report tables are left in
            // place, which is the only difference from ClearDatabase.
            await storage.ClearTable<SQLiteClient, DalviDex.AssistedLiving.Model.Client>();
            await storage.ClearTable<SQLiteClientComment, ClientComment>();
            await storage.ClearTable<SQLiteClientAddress, ClientAddress>();
            await storage.ClearTable<SQLiteClientPhoneNumber, ClientPhoneNumber>();
            await storage.ClearTable<SQLiteGroup, Group>();
            await storage.ClearTable<SQLiteGroupClientMapping, GroupClientMapping>();
            await storage.ClearTable<SQLiteGroupResourceMapping, GroupResourceMapping>();
            await storage.ClearTable<SQLiteOrganization, DalviDex.AssistedLiving.Model.Organization>();
            await storage.ClearTable<SQLiteResource, DalviDex.AssistedLiving.Model.Resource>();
            await storage.ClearTable<SQLiteResourceOrganizationMapping, ResourceOrganizationMapping>();
            await storage.ClearTable<SQLiteClientMessage, DalviDex.AssistedLiving.Model.ClientMessage>();
            await storage.ClearTable<SQLiteClientMessageReadBy, ClientMessageReadBy>();
            return true;
        }

        internal async Task<bool> StoreClientMessage(ClientMessage clientMessage)
        {
            // Inser or update with ObjectId as a search expression to validate if the object should be updated
            await storage.InsertOrUpdateObject<SQLiteClientMessage, ClientMessage>(clientMessage);
            return true;
        }

        /// <summary>
        /// Bulk-inserts the whole collection in one storage call without clearing the table first,
        /// unlike StoreResources. Count is read for the log line, so a null collection fails before
        /// any write.
        /// </summary>
        internal async Task<bool> StoreClientMessages(ClientMessageCollection clientMessages)
        {
            Logger.Debug(DEBUG_TAG, "Storing clientMessages (count: " + clientMessages.Count + ")");
            await storage.BulkInsertObjects<SQLiteClientMessage, ClientMessage>(clientMessages);
            return true;
        }

        /// <summary>
        /// Looks up a single message by its object id; despite the plural name it returns one
        /// ClientMessage, not a collection.
        /// </summary>
        internal Task<ClientMessage> GetClientMessagesById(string messageId)
        {
            return storage.FindAndExtractObject<SQLiteClientMessage, ClientMessage>(messageId);
        }

        /// <summary>
        /// Filters message rows on ClientId; GetClientMessagesByThreadId below follows the same
        /// pattern with ClientMessageThreadId.
        /// </summary>
        internal Task<ClientMessageCollection> GetClientMessagesByClientId(string clientId)
        {
            return storage.FindAndExtractObjects<SQLiteClientMessage, ClientMessage, ClientMessageCollection>(x => x.ClientId == clientId);
        }

        internal Task<ClientMessageCollection> GetClientMessagesByThreadId(string threadId)
        {
            return storage.FindAndExtractObjects<SQLiteClientMessage, ClientMessage, ClientMessageCollection>(x => x.ClientMessageThreadId == threadId);
        }

        /// <summary>
        /// Returns the read-receipt rows whose ClientMessageId equals the given message id.
        /// </summary>
        internal Task<ClientMessageReadByCollection> GetClientMessageReadBy(string messageId)
        {
            return storage.FindAndExtractObjects<SQLiteClientMessageReadBy, ClientMessageReadBy, ClientMessageReadByCollection>(x => x.ClientMessageId == messageId);
        }

        /// <summary>
        /// Deletes the message row only; its read-by rows stay until
        /// RemoveClientMessageReadByForMessageId is called for the same id. Returns true whether or
        /// not a row was found.
        /// </summary>
        internal async Task<bool> RemoveClientMessageById(string messageId)
        {
            await storage.FindAndRemoveObject<SQLiteClientMessage, ClientMessage>(messageId);
            return true;
        }

        /// <summary>
        /// Returns the ClearTable task directly, so the caller awaits it and sees any failure.
        /// </summary>
        internal Task RemoveAllClientMessages()
        {
            return storage.ClearTable<SQLiteClientMessage, ClientMessage>();
        }

        /// <summary>
        /// Upserts a read receipt matched on the pair of ClientMessageId and ResourceId, so the
        /// predicate picks out an existing row for the same message and resource. The result is
        /// true when InsertOrUpdateObject hands back a stored object and false when it returns
        /// null.
        /// </summary>
        internal async Task<bool> StoreClientMessageReadBy(ClientMessageReadBy clientMessageReadBy)
        {
            var storedReadBy = await storage.InsertOrUpdateObject<SQLiteClientMessageReadBy, ClientMessageReadBy>(clientMessageReadBy, x => x.ClientMessageId == clientMessageReadBy.ClientMessageId && x.ResourceId == clientMessageReadBy.ResourceId);
            if (storedReadBy != null) return true;
            return false;
        }

        /// <summary>
        /// Collection overload that bulk-inserts without the message and resource match used by the
        /// single-item overload, and returns true once the insert finishes.
        /// </summary>
        internal async Task<bool> StoreClientMessageReadBy(ClientMessageReadByCollection clientMessageReadBy)
        {
            Logger.Debug(DEBUG_TAG, "Storing ClientMessageReadBy (count: " + clientMessageReadBy.Count + ")");
            await storage.BulkInsertObjects<SQLiteClientMessageReadBy, ClientMessageReadBy>(clientMessageReadBy);
            return true;
        }

        /// <summary>
        /// Removes every read-by row for one message; this is the counterpart to
        /// RemoveClientMessageById, which leaves these rows in place.
        /// </summary>
        internal async Task<bool> RemoveClientMessageReadByForMessageId(string messageId)
        {
            await storage.FindAndRemoveObjects<SQLiteClientMessageReadBy, ClientMessageReadBy>(x => x.ClientMessageId == messageId);
            return true;
        }

        internal Task RemoveAllClientMessagesReadBy()
        {
            return storage.ClearTable<SQLiteClientMessageReadBy, ClientMessageReadBy>();
        }

        /// <summary>
        /// Passes null instead of a predicate; GetAllResources and RemoveAllResources do the same.
        /// </summary>
        internal Task<ClientCollection> GetAllClients()
        {
            return storage.FindAndExtractObjects<SQLiteClient, DalviDex.AssistedLiving.Model.Client, ClientCollection>(null);
        }

        internal Task<ClientCollection> GetClientsForFilter(string filter)
        {
            // The filter is lower-cased once before the lambda captures it, and each Fullname is
            // lower-cased inside the predicate, giving a case-insensitive substring test. For
            // example, a filter of Bc becomes bc and matches a Fullname of aBCd, which is lowered
            // to abcd. A null filter throws here before storage is queried.
            filter = filter.ToLower();
            return storage.FindAndExtractObjects<SQLiteClient, DalviDex.AssistedLiving.Model.Client, ClientCollection>(c => c.Fullname.ToLower().Contains(filter) == true);
        }

        /// <summary>
        /// Marked protected internal, so derived classes can also reach it; looks up a single
        /// client by object id after logging the id.
        /// </summary>
        protected internal Task<DalviDex.AssistedLiving.Model.Client> GetClientByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Getting client for id {id}");
            return storage.FindAndExtractObject<SQLiteClient, DalviDex.AssistedLiving.Model.Client>(id);
        }
        
        internal async Task<bool> StoreClient(DalviDex.AssistedLiving.Model.Client clientObject)
        {
            // The null-conditional call keeps this log line from throwing when clientObject is
            // null.
            Logger.Debug(DEBUG_TAG, $"Storing client {clientObject?.ToString()}");
            // Inser or update with ObjectId as a search expression to validate if the object should be updated
            await storage.InsertOrUpdateObject<SQLiteClient, DalviDex.AssistedLiving.Model.Client>(clientObject);
            return true;
        }

        /// <summary>
        /// Adds the collection with one bulk call and does not clear existing client rows first.
        /// </summary>
        internal async Task<bool> StoreClients(ClientCollection clients)
        {
            Logger.Debug(DEBUG_TAG, "Storing clients (count: " + clients.Count + ")");
            await storage.BulkInsertObjects<SQLiteClient, DalviDex.AssistedLiving.Model.Client>(clients);
            return true;
        }

        /// <summary>
        /// True only when FindAndRemoveObject returns the removed object, so an id with no stored
        /// client yields false.
        /// </summary>
        internal async Task<bool> RemoveClientByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Removing client for id {id}");
            var removedObject = await storage.FindAndRemoveObject<SQLiteClient, DalviDex.AssistedLiving.Model.Client>(id);
            return removedObject != null;
        }

        /// <summary>
        /// Passes null as the match expression, unlike the read-by and convenience-list upserts,
        /// which supply a predicate on their key fields.
        /// </summary>
        internal async Task<bool> StoreClientComment(ClientComment clientCommentObject)
        {
            await storage.InsertOrUpdateObject<SQLiteClientComment, ClientComment>(clientCommentObject, null);
            return true;
        }

        internal async Task<bool> StoreClientComments(ClientCommentCollection clientComments)
        {
            Logger.Debug(DEBUG_TAG, "Storing client comments (count: " + clientComments.Count + ")");
            await storage.BulkInsertObjects<SQLiteClientComment, ClientComment>(clientComments);
            return true;
        }

        /// <summary>
        /// Removes every comment whose ClientId matches and returns how many objects the storage
        /// call reports as removed, for example 3 for a client with three stored comments.
        /// </summary>
        internal async Task<int> RemoveAllClientCommentsForClientId(string id)
        {
            var result = await storage.FindAndRemoveObjects<SQLiteClientComment, ClientComment>(u => u.ClientId == id);

            return result.Count;
        }

        internal Task<ClientCommentCollection> GetClientCommentsForClientId(string id)
        {
            return storage.FindAndExtractObjects<SQLiteClientComment, ClientComment, ClientCommentCollection>(u => u.ClientId == id);
        }

        internal async Task<bool> StoreClientAddress(ClientAddress clientAddressObject)
        {
            // Uses the same null match expression as StoreClientComment; StoreClientPhoneNumber
            // below does likewise.
            await storage.InsertOrUpdateObject<SQLiteClientAddress, ClientAddress>(clientAddressObject, null);
            return true;
        }

        internal async Task<bool> StoreClientAddresses(ClientAddressCollection clientAddresses)
        {
            Logger.Debug(DEBUG_TAG, "Storing client addresses (count: " + clientAddresses.Count + ")");
            await storage.BulkInsertObjects<SQLiteClientAddress, ClientAddress>(clientAddresses);
            return true;
        }

        /// <summary>
        /// Uses the same count-returning removal as RemoveAllClientCommentsForClientId, applied to
        /// address rows.
        /// </summary>
        internal async Task<int> RemoveAllClientAddressesForClientId(string id)
        {
            var result = await storage.FindAndRemoveObjects<SQLiteClientAddress, ClientAddress>(u => u.ClientId == id);

            return result.Count;
        }

        /// <summary>
        /// Reads addresses by ClientId. Together with the comment and phone-number readers, this
        /// covers every per-client detail table that holds a ClientId.
        /// </summary>
        internal Task<ClientAddressCollection> GetClientAddressesForClientId(string id)
        {
            return storage.FindAndExtractObjects<SQLiteClientAddress, ClientAddress, ClientAddressCollection>(u => u.ClientId == id);
        }

        internal async Task<bool> StoreClientPhoneNumber(ClientPhoneNumber clientPhoneNumberObject)
        {
            await storage.InsertOrUpdateObject<SQLiteClientPhoneNumber, ClientPhoneNumber>(clientPhoneNumberObject, null);
            return true;
        }

        internal async Task<bool> StoreClientPhoneNumbers(ClientPhoneNumberCollection clientPhoneNumbers)
        {
            Logger.Debug(DEBUG_TAG, "Storing client phonenumbers (count: " + clientPhoneNumbers.Count + ")");
            await storage.BulkInsertObjects<SQLiteClientPhoneNumber, ClientPhoneNumber>(clientPhoneNumbers);
            return true;
        }

        internal async Task<int> RemoveAllClientPhoneNumbersForClientId(string id)
        {
            // Uses the same count-returning removal as the comment and address variants, applied
            // to phone-number rows.
            var result = await storage.FindAndRemoveObjects<SQLiteClientPhoneNumber, ClientPhoneNumber>(u => u.ClientId == id);

            return result.Count;
        }

        internal Task<ClientPhoneNumberCollection> GetClientPhoneNumbersForClientId(string id)
        {
            return storage.FindAndExtractObjects<SQLiteClientPhoneNumber, ClientPhoneNumber, ClientPhoneNumberCollection>(u => u.ClientId == id);
        }

        internal Task<DalviDex.AssistedLiving.Model.Resource> GetResourceByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Fetching resource {id}");
            return storage.FindAndExtractObject<SQLiteResource, DalviDex.AssistedLiving.Model.Resource>(id);
        }

        internal Task<DalviDex.AssistedLiving.Model.ResourceCollection> GetAllResources()
        {
            return storage.FindAndExtractObjects<SQLiteResource, DalviDex.AssistedLiving.Model.Resource, DalviDex.AssistedLiving.Model.ResourceCollection>(null);
        }

        internal async Task<int> RemoveAllResources()
        {
            // The null predicate is handed to FindAndRemoveObjects, and the method returns the
            // Count of the objects that call returns.
            var result = await storage.FindAndRemoveObjects<SQLiteResource, DalviDex.AssistedLiving.Model.Resource>(null);
            return result.Count;
        }

        internal async Task<bool> StoreResource(DalviDex.AssistedLiving.Model.Resource resourceObject)
        {
            Logger.Debug(DEBUG_TAG, $"Storing resource {resourceObject?.ToString()}");
            await storage.InsertOrUpdateObject<SQLiteResource, DalviDex.AssistedLiving.Model.Resource>(resourceObject);
            return true;
        }

        internal async Task<bool> StoreResources(List<DalviDex.AssistedLiving.Model.Resource> resourceObject)
        {
            Logger.Debug(DEBUG_TAG, $"Storing resources (count: {resourceObject.Count})");
            // Clearing before the bulk insert means the table holds only the passed list
            // afterwards, not a merge with earlier rows. Swapping the two awaits would delete the
            // fresh rows, and if the insert throws, the earlier rows are already gone.
            await storage.ClearTable<SQLiteResource, DalviDex.AssistedLiving.Model.Resource>();
            await storage.BulkInsertObjects<SQLiteResource, DalviDex.AssistedLiving.Model.Resource>(resourceObject);
            return true;
        }

        internal Task<AppVersionReport> GetAppVersionReportByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Fetching app version report {id}");
            return storage.FindAndExtractObject<SQLiteAppVersionReport, AppVersionReport>(id);
        }

        internal async Task<bool> StoreAppVersionReport(AppVersionReport reportObject)
        {
            Logger.Debug(DEBUG_TAG, $"Storing app version report {reportObject?.ToString()}");
            // Report upserts use the single-argument overload with no match expression, and the
            // Get and Remove methods for this and the other three report kinds work by object id.
            await storage.InsertOrUpdateObject<SQLiteAppVersionReport, AppVersionReport>(reportObject);
            return true;
        }

        internal async Task<bool> RemoveAppVersionReportByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Removing app version report for id {id}");
            // True only when a report with that id was found and returned by the removal; the
            // login, logout and viewed-report removals below follow the same rule.
            var removedObject = await storage.FindAndRemoveObject<SQLiteAppVersionReport, AppVersionReport>(id);
            return removedObject != null;
        }

        internal Task<ResourceLoggedInOfflineReport> GetResourceLoginReportByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Fetching resource login report {id}");
            return storage.FindAndExtractObject<SQLiteResourceLoggedInOfflineReport, ResourceLoggedInOfflineReport>(id);
        }

        internal async Task<bool> StoreResourceLoginReport(ResourceLoggedInOfflineReport reportObject)
        {
            Logger.Debug(DEBUG_TAG, $"Storing resource login report {reportObject?.ToString()}");
            await storage.InsertOrUpdateObject<SQLiteResourceLoggedInOfflineReport, ResourceLoggedInOfflineReport>(reportObject);
            return true;
        }

        internal async Task<bool> RemoveResourceLoginReportByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Removing resource login report for id {id}");
            var removedObject = await storage.FindAndRemoveObject<SQLiteResourceLoggedInOfflineReport, ResourceLoggedInOfflineReport>(id);
            return removedObject != null;
        }


        internal Task<ResourceLoggedOutOfflineReport> GetResourceLogoutReportByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Fetching resource logout report {id}");
            return storage.FindAndExtractObject<SQLiteResourceLoggedOutOfflineReport, ResourceLoggedOutOfflineReport>(id);
        }

        internal async Task<bool> StoreResourceLogoutReport(ResourceLoggedOutOfflineReport reportObject)
        {
            Logger.Debug(DEBUG_TAG, $"Storing resource logout report {reportObject?.ToString()}");
            await storage.InsertOrUpdateObject<SQLiteResourceLoggedOutOfflineReport, ResourceLoggedOutOfflineReport>(reportObject);
            return true;
        }

        internal async Task<bool> RemoveResourceLogoutReportByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Removing resource logout report for id {id}");
            var removedObject = await storage.FindAndRemoveObject<SQLiteResourceLoggedOutOfflineReport, ResourceLoggedOutOfflineReport>(id);
            return removedObject != null;
        }


        internal Task<ClientInformaionViewedReport> GetClientInformaionViewedReportByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Fetching ClientInformationViewed report: {id}");
            return storage.FindAndExtractObject<SQLiteClientInformaionViewedReport, ClientInformaionViewedReport>(id);
        }

        internal async Task<bool> StoreClientInformaionViewedReport(ClientInformaionViewedReport reportObject)
        {
            // Requires a non-null report, because ObjectId is read directly for this log line,
            // whereas the other report store methods log through a null-conditional ToString.
            Logger.Debug(DEBUG_TAG, $"Storing ClientInformationViewed report: {reportObject.ObjectId}");
            await storage.InsertOrUpdateObject<SQLiteClientInformaionViewedReport, ClientInformaionViewedReport>(reportObject);
            return true;
        }

        internal async Task<bool> RemoveClientInformaionViewedReportByObjectId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Removing ClientInformationViewed report for id: {id}");
            var removedObject = await storage.FindAndRemoveObject<SQLiteClientInformaionViewedReport, ClientInformaionViewedReport>(id);
            return removedObject != null;
        }

        internal async Task<bool> StoreClientConvenienceListMapping(ClientConvenienceListMapping mapping)
        {
            // The predicate matches the row with the same ResourceId, ClientId and Type as the
            // passed mapping. It reads mapping directly, so the mapping must not be null.
            await storage.InsertOrUpdateObject<SQLiteClientConvenienceListMapping, ClientConvenienceListMapping>(mapping, u =>
            u.ResourceId == mapping.ResourceId && u.ClientId == mapping.ClientId && u.Type == mapping.Type);
            return true;
        }

        /// <summary>
        /// Clears convenience-list mappings for every resource and type; apart from ClearDatabase,
        /// no other method here empties this table.
        /// </summary>
        internal Task RemoveAllClientConvenienceListMapping()
        {
            return storage.ClearTable<SQLiteClientConvenienceListMapping, ClientConvenienceListMapping>();
        }

        internal async Task<bool> RemoveClientConvenienceListMapping(ClientConvenienceListMapping mapping)
        {
            Logger.Debug(DEBUG_TAG, $"Removing client convenience mapping: {mapping?.ToString()}");
            // Matches on the same three fields as StoreClientConvenienceListMapping and returns
            // true only when a row was removed. The null-conditional in the log line above guards
            // only the log, because this predicate dereferences mapping.
            var deletedMapping = await storage.FindAndRemoveObject<SQLiteClientConvenienceListMapping, ClientConvenienceListMapping>(u =>
                u.ResourceId == mapping.ResourceId && u.ClientId == mapping.ClientId && u.Type == mapping.Type);
            return deletedMapping != null;
        }

        /// <summary>
        /// Filters on list type alone, across every resource; GetClientConvenienceListMappings
        /// below also filters on the resource id.
        /// </summary>
        internal Task<ClientConvenienceListMappingCollection> GetAllClientConvenienceListMappings(ClientConvenienceListType type)
        {
            Logger.Debug(DEBUG_TAG, $"Fetching Client convenience list mappings for all resources and type: {type.ToString()}");
            return storage.FindAndExtractObjects<SQLiteClientConvenienceListMapping,
                        ClientConvenienceListMapping,
                        ClientConvenienceListMappingCollection>(u => u.Type == type);
        }

        internal Task<ClientConvenienceListMappingCollection> GetClientConvenienceListMappings(string resourceId, ClientConvenienceListType type)
        {
            Logger.Debug(DEBUG_TAG, $"Fetching Client convenience list mappings for resource: {resourceId} and type: {type.ToString()}");
            return storage.FindAndExtractObjects<SQLiteClientConvenienceListMapping,
                        ClientConvenienceListMapping,
                        ClientConvenienceListMappingCollection>(u => u.ResourceId == resourceId && u.Type == type);
        }

        /// <summary>
        /// Reads mappings for one resource by ResourceId, with no filter on the organization side.
        /// </summary>
        internal Task<ResourceOrganizationMappingCollection> GetResourceOrganizationMappingsByResource(string resourceId)
        {
            Logger.Debug(DEBUG_TAG, $"Fetching organization mappings for resource {resourceId}");
            return storage.FindAndExtractObjects<SQLiteResourceOrganizationMapping,
                ResourceOrganizationMapping,
                ResourceOrganizationMappingCollection>(u => u.ResourceId == resourceId);
        }

        internal async Task<bool> StoreResourceOrganizationMappings(ResourceOrganizationMappingCollection resourceOrganizationMappings)
        {
            Logger.Debug(DEBUG_TAG, $"Storing ResourceOrganizationMapping (count: {resourceOrganizationMappings.Count})");
            // Replaces the whole mapping table: ClearTable runs before the bulk insert, in the
            // same order StoreResources uses, so mappings missing from the new collection are gone
            // afterwards.
            await storage.ClearTable<SQLiteResourceOrganizationMapping, ResourceOrganizationMapping>();
            await storage.BulkInsertObjects<SQLiteResourceOrganizationMapping, ResourceOrganizationMapping>(resourceOrganizationMappings);
            return true;
        }

        internal async Task<bool> RemoveResourceOrganizationMapping(ResourceOrganizationMapping mapping)
        {
            Logger.Debug(DEBUG_TAG, $"Removing mapping {mapping?.ToString()}");
            // Matches on the ResourceId and OrganizationId pair and returns true only when a
            // matching row was removed. Mapping must not be null, because the predicate reads it.
            var removed = await storage.FindAndRemoveObject<SQLiteResourceOrganizationMapping, ResourceOrganizationMapping>(u =>
            u.ResourceId == mapping.ResourceId && u.OrganizationId == mapping.OrganizationId);
            return removed != null;
        }

        /// <summary>
        /// This method and the three below delegate to the inherited
        /// FindAndExtractUnsubmittedReports. Each passes the SQLite row type, the report model type
        /// and the ReportCollection type for its report kind, and does no other filtering.
        /// </summary>
        internal Task<ReportCollection<AppVersionReport>> GetAllUnsynchronizedAppVersionReports()
        {
            return FindAndExtractUnsubmittedReports<SQLiteAppVersionReport, AppVersionReport, ReportCollection<AppVersionReport>>();
        }

        internal Task<ReportCollection<ResourceLoggedInOfflineReport>> GetAllUnsynchronizedResourceLoginReports()
        {
            return FindAndExtractUnsubmittedReports<SQLiteResourceLoggedInOfflineReport, ResourceLoggedInOfflineReport, ReportCollection<ResourceLoggedInOfflineReport>>();
        }

        internal Task<ReportCollection<ResourceLoggedOutOfflineReport>> GetAllUnsynchronizedResourceLogoutReports()
        {
            return FindAndExtractUnsubmittedReports<SQLiteResourceLoggedOutOfflineReport, ResourceLoggedOutOfflineReport, ReportCollection<ResourceLoggedOutOfflineReport>>();
        }

        internal Task<ReportCollection<ClientInformaionViewedReport>> GetAllUnsynchronizedClientInformaionViewedReports()
        {
            return FindAndExtractUnsubmittedReports<SQLiteClientInformaionViewedReport, ClientInformaionViewedReport, ReportCollection<ClientInformaionViewedReport>>();
        }
    }
}
