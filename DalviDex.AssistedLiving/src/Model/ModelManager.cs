/*
 * Gives the app one entry point for reading and changing its stored model, passing most calls
 * straight to a SQLiteStorage built from the same base storage handed to the base class. Some
 * methods do more than one storage step: client messages are stored and read together with their
 * read-by records, removing a client also removes its addresses, comments and phone numbers, and
 * group membership updates compare the stored mappings with a wanted id list. Reports are sent to
 * per-type storage calls by their runtime type and read back as one list ordered by creation time.
 * None of these methods opens a transaction itself; callers that want a group of writes applied
 * together can wrap them in BeginTransaction and CommitTransaction or RollbackTransaction.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Storage;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Settings;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Storage.BaseSQLite;
using SharedCore.Settings;
using SharedCore.Time;
using System.Linq;

namespace DalviDex.AssistedLiving.Model
{
    /**
     * The ModelManager which implements the ModelManager interface. Provides functionality accessing and modifying
     * the applications model.
     **/
    public class ModelManager : AbstractModelManager
    {
        /// <summary>
        /// Passed as the first argument to every Logger call in this class.
        /// </summary>
        private const string DEBUG_TAG = "ModelManager";

        /// <summary>
        /// Created once in the constructor; every method here reaches the database through it, and
        /// the internal setter lets code in this assembly replace it.
        /// </summary>
        internal SQLiteStorage Storage { get; set; }

        /// <summary>
        /// The same base storage goes both to the base class and into the SQLiteStorage wrapper, so
        /// both work on one database.
        /// </summary>
        public ModelManager(IBaseSQLiteStorage baseSQLiteStorage, ISettingsManager settings) : base(baseSQLiteStorage, settings)
        {
            Storage = new SQLiteStorage(baseSQLiteStorage);
        }

        /// <summary>
        /// Returns the success flag from storage initialization unchanged.
        /// </summary>
        internal Task<bool> Initialize()
        {
            return Storage.Initialize();
        }

        /**
         * Clear all data, no matter if server is dirty or not. Performed during development
         */
        internal async Task<bool> ClearAllData()
        {
            // The DataSyncedTime setting is reset to DateTime.MinValue in UTC only after the clear
            // reports success; on failure the setting keeps its value and false is returned.
            bool result = await Storage.ClearDatabase();

            if (result)
            {
                await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.DataSyncedTime, DateTime.MinValue.ToUniversalTime());
                return true;
            }
            return false;
        }

        /**
         * Clear cache data from database
         */
        internal async Task<bool> ClearCacheData()
        {
            // Same pattern as ClearAllData but for cache data only: the sync time is reset only
            // when the cache clear succeeds.
            var result = await Storage.ClearCacheData();

            if (result)
            {
                await settingsManager.UpdateCoreSetting(AssistedLivingSettingTypes.DataSyncedTime, DateTime.MinValue.ToUniversalTime());
                return true;
            }
            return false;
        }

        /**
         * Stores a ClientMessage in the internal storage.
         * Returns true if successful else return false
         */
        internal async Task<bool> StoreClientMessage(ClientMessage clientMessage)
        {
            // Read-by records are written only when the message itself was stored; the result of
            // that second write is not checked, so true comes back once the message is stored.
            var result = await Storage.StoreClientMessage(clientMessage);

            if (result)
            {
                await Storage.StoreClientMessageReadBy(clientMessage.ReadBy);
                return true;
            }
            return false;
        }

        /**
         * Store an ClientMessageCollection in the storage
         * Returns true if successful else false
         */
        internal async Task<bool> StoreClientMessages(ClientMessageCollection clientMessages)
        {
            // Gathers every message's read-by entries into one collection so they are written in a
            // single storage call instead of one per message.
            var clientMessagesReadBy = new ClientMessageReadByCollection();

            // Read receipts are stored only after the messages themselves are stored.
            var result = await Storage.StoreClientMessages(clientMessages);
            if (!result)
            {
                return false;
            }

            // For example, three messages with 2, 0 and 1 read-by entries give a collection of 3
            // entries.
            foreach (ClientMessage clientMessage in clientMessages)
            {
                clientMessagesReadBy.AddRange(clientMessage.ReadBy);
            }

            await Storage.StoreClientMessageReadBy(clientMessagesReadBy);

            return true;
        }

        /**
         * Get ClientMessage with given id.
         * Returns Task<ClientMessage>
         */
        internal async Task<ClientMessage> GetClientMessagesById(string messageId)
        {
            // Read-by records live apart from the message row and are attached here by the
            // message's ObjectId; when no message matches, null is returned and no read-by lookup
            // happens.
            var message = await Storage.GetClientMessagesById(messageId);

            if (message != null)
            {
                message.ReadBy = await Storage.GetClientMessageReadBy(message.ObjectId);
            }

            return message;
        }

        /**
        * Get ClientMessageCollection with given threadId.
        * Returns Task<ClientMessageCollection>
        */
        internal async Task<ClientMessageCollection> GetClientMessagesByThreadId(string threadId)
        {
            // Each message gets its own read-by lookup, so a thread of N messages costs one query
            // for the messages plus N read-by queries.
            var messages = await Storage.GetClientMessagesByThreadId(threadId);

            foreach (ClientMessage message in messages)
            {
                message.ReadBy = await Storage.GetClientMessageReadBy(message.ObjectId);
            }

            return messages;
        }

        /**
         * Get ClientMessageCollection
         * Returns Task<ClientMessageCollection>
         */
        internal async Task<ClientMessageCollection> GetClientMessagesByClientId(string clientId)
        {
            // Same attachment of read-by records as the thread lookup, one query per message of
            // the client.
            var messages = await Storage.GetClientMessagesByClientId(clientId);

            foreach (ClientMessage message in messages)
            {
                message.ReadBy = await Storage.GetClientMessageReadBy(message.ObjectId);
            }

            return messages;
        }

        /**
         * Remove ClientMessage with given Id
         */
        internal async Task<bool> RemoveClientMessageById(string messageId)
        {
            // The lookup only checks that the message exists; its read-by records are removed
            // before the message row, and true is returned whether or not anything was found.
            var message = await Storage.GetClientMessagesById(messageId);
            if (message != null)
            {
                await Storage.RemoveClientMessageReadByForMessageId(messageId);
                await Storage.RemoveClientMessageById(messageId);
            }
            else
            {
                // A missing message is only logged at info level, not reported to the caller.
                Logger.Info(DEBUG_TAG, "ClientMessage was not found in databse, unable to remove.", "RemoveClientMessageById");
            }
            return true;
        }

        /**
         * Mark clientMessage as read, adding clientMessageReadBy in database
         */
        internal async Task MarkClientMessageAsRead(string messageId, string resourceId)
        {
            // Adds a read-by record for this resource; the ClientMessageRead event, carrying the
            // message id, is sent only when that store succeeds.
            var result = await Storage.StoreClientMessageReadBy(new ClientMessageReadBy() { ClientMessageId = messageId, ResourceId = resourceId });

            if (result)
            {
                EventManager.Send<ClientMessage>(SharedCore.Model.EventManager.EventType.ClientMessageRead, messageId);
            }
        }

        /// <summary>
        /// Clears every message, then every read-by record.
        /// </summary>
        internal async Task RemoveAllClientMessages()
        {
            await Storage.RemoveAllClientMessages();
            await Storage.RemoveAllClientMessagesReadBy();
        }

        /**
         * Get all Clients stored for Organization
         */
        public Task<ClientCollection> GetAllClients()
        {
            return Storage.GetAllClients();
        }

        /**
         * Get Client with given id
         */
        public Task<Client> GetClientByObjectId(string id)
        {
            return Storage.GetClientByObjectId(id);
        }

        /**
         * Get all Clients stored for Organization with given filter
         */
        public Task<ClientCollection> GetClientByFilter(string filter)
        {
            // The filter string is passed unchanged to the storage filter query.
            return Storage.GetClientsForFilter(filter);
        }

        /**
         * Store client to storage
         */
        public Task StoreClient(Client clientObject)
        {
            return Storage.StoreClient(clientObject);
        }

        /**
         * Store all clients to storage
         */
        public async Task StoreClients(ClientCollection clients)
        {
            // The storage call's result is not passed back; the returned task only signals that
            // the store has finished.
            var result = await Storage.StoreClients(clients);
        }

        /**
         * Remove Client with given id
         */
        public async Task RemoveClientByObjectId(string id)
        {
            // Dependent rows are removed only when the client row removal reports success, in the
            // order addresses, comments, phone numbers.
            var result = await Storage.RemoveClientByObjectId(id);
            if (result)
            {
                await Storage.RemoveAllClientAddressesForClientId(id);
                await Storage.RemoveAllClientCommentsForClientId(id);
                await Storage.RemoveAllClientPhoneNumbersForClientId(id);
            }
        }

        /**
         * Store ClientAddress in storage
         */
        public Task StoreClientAddress(ClientAddress clientAddressObject)
        {
            return Storage.StoreClientAddress(clientAddressObject);
        }

        /**
         * Store ClientAddress objects to storage
         */
        public async Task StoreClientAddresses(ClientAddressCollection clientAddresses)
        {
            var result = await Storage.StoreClientAddresses(clientAddresses);
        }

        /**
         * Get all ClientAddresses for given clientId
         */
        public Task<ClientAddressCollection> GetClientAddressesForClient(string clientId)
        {
            return Storage.GetClientAddressesForClientId(clientId);
        }

        /**
         * Store ClientComment in storage
         */
        public Task StoreClientComment(ClientComment clientCommentObject)
        {
            return Storage.StoreClientComment(clientCommentObject);
        }

        /**
         * Store ClientComment objects to storage
         */
        public async Task StoreClientComments(ClientCommentCollection clientComments)
        {
            var result = await Storage.StoreClientComments(clientComments);
        }

        /**
         * Get all ClientComments for Client
         */
        public Task<ClientCommentCollection> GetClientCommentsForClient(string clientId)
        {
            return Storage.GetClientCommentsForClientId(clientId);
        }

        /**
         * Store Client phonenumber in storage
         */
        public Task StoreClientPhoneNumber(ClientPhoneNumber clientPhoneNumberObject)
        {
            return Storage.StoreClientPhoneNumber(clientPhoneNumberObject);
        }

        /**
         * Store phonenumber objects to storage
         */
        public async Task StoreClientPhoneNumbers(ClientPhoneNumberCollection clientPhonenumbers)
        {
            var result = await Storage.StoreClientPhoneNumbers(clientPhonenumbers);
        }

        /**
         * Get all phonenumbers for Client ID
         */
        public Task<ClientPhoneNumberCollection> GetClientPhoneNumbersForClient(string clientId)
        {
            return Storage.GetClientPhoneNumbersForClientId(clientId);
        }


        /**
         * Store group
         */
        public Task StoreGroup(Group groupObject)
        {
            return Storage.StoreGroup(groupObject);
        }

        /**
         * Store group objects to storage
         */
        public Task StoreGroups(GroupCollection groups)
        {
            return Storage.StoreGroups(groups);
        }


        /**
         * Store organization
         */
        public Task StoreOrganization(Organization organizationObject)
        {
            // organizationObject is dereferenced for the log message, so it must not be null.
            Logger.Debug(DEBUG_TAG, "Storing organization " + organizationObject.ObjectId + " (" + organizationObject.Name + ")", "StoreOrganization");
            return Storage.StoreOrganization(organizationObject);
        }

        /**
         * Store organization objects to storage
         */
        public async Task StoreOrganizations(List<Organization> organizations)
        {
            // organizations is read for its Count before storing, so it must not be null.
            Logger.Debug(DEBUG_TAG, $"Storing {organizations.Count} organizations ", "StoreOrganizations");
            var result = await Storage.StoreOrganizations(organizations);
        }


        public Task<Resource> GetResourceByObjectId(string id)
        {
            return Storage.GetResourceByObjectId(id);
        }
        public Task<ResourceCollection> GetAllResources()
        {
            return Storage.GetAllResources();
        }
        public Task RemoveAllResources()
        {
            return Storage.RemoveAllResources();
        }
        public Task StoreResource(Resource resourceObject)
        {
            // resourceObject is dereferenced for the log message, so it must not be null.
            Logger.Debug(DEBUG_TAG, "Storing resource " + resourceObject.ObjectId, "StoreResource");
            return Storage.StoreResource(resourceObject);
        }
        public async Task StoreResources(List<Resource> resources)
        {
            Logger.Debug(DEBUG_TAG, $"Storing {resources.Count} resources ", "StoreResources");
            var result = await Storage.StoreResources(resources);
        }


        /// <summary>
        /// Picks the storage call by the report's runtime type, since each report kind has its own
        /// store method; a plain Report or any other subtype throws a SharedCoreException with the
        /// Generic code and the type's full name.
        /// </summary>
        internal async Task StoreReport(Report report)
        {
            switch (report)
            {
                case AppVersionReport appVersionReport:
                    await Storage.StoreAppVersionReport(appVersionReport);
                    break;
                case ResourceLoggedInOfflineReport loggedInOfflineReport:
                    await Storage.StoreResourceLoginReport(loggedInOfflineReport);
                    break;
                case ResourceLoggedOutOfflineReport loggedOutOfflineReport:
                    await Storage.StoreResourceLogoutReport(loggedOutOfflineReport);
                    break;
                case ClientInformaionViewedReport clientInformaionViewedReport:
                    await Storage.StoreClientInformaionViewedReport(clientInformaionViewedReport);
                    break;
                default:
                    throw new SharedCoreException(SharedCoreErrorCode.Generic, "Failed storing report. Type not supported; " + report.GetType().FullName);
            }
        }

        /// <summary>
        /// Uses the same type dispatch as StoreReport, but each branch removes by the base
        /// ObjectId; unsupported types throw the same kind of exception.
        /// </summary>
        internal async Task RemoveReport(Report report)
        {
            switch (report)
            {
                case AppVersionReport appVersionReport:
                    await Storage.RemoveAppVersionReportByObjectId(report.ObjectId);
                    break;
                case ResourceLoggedInOfflineReport loggedInOfflineReport:
                    await Storage.RemoveResourceLoginReportByObjectId(report.ObjectId);
                    break;
                case ResourceLoggedOutOfflineReport loggedOutOfflineReport:
                    await Storage.RemoveResourceLogoutReportByObjectId(report.ObjectId);
                    break;
                case ClientInformaionViewedReport clientInformaionViewedReport:
                    await Storage.RemoveClientInformaionViewedReportByObjectId(report.ObjectId);
                    break;
                default:
                    throw new SharedCoreException(SharedCoreErrorCode.Generic, "Failed remove report. Type not supported; " + report.GetType().FullName);
            }

        }

        /// <summary>
        /// Removes convenience-list mappings of the given type whose client or resource can no
        /// longer be found, and returns how many were removed. Example: of 5 mappings, one with a
        /// missing client and one with a missing resource give 2 removals and a return of 2.
        /// </summary>
        public async Task<int> SanitizeClientConvenienceList(ClientConvenienceListType type)
        {
            int mappingsRemoved = 0;

            var mappings = await Storage.GetAllClientConvenienceListMappings(type);
            foreach (var map in mappings)
            {
                Client client = await Storage.GetClientByObjectId(map.ClientId);
                Resource resource = await Storage.GetResourceByObjectId(map.ResourceId);
                // A mapping is dropped when either side is missing; two lookups are made per
                // mapping.
                if (client == null || resource == null)
                {
                    await Storage.RemoveClientConvenienceListMapping(map);
                    mappingsRemoved++;
                }
            }

            return mappingsRemoved;
        }

        /**
         * Start SQLite transaction
         */
        public Task<bool> BeginTransaction()
        {
            // Begin, rollback and commit pass straight to storage and return its success flag.
            return Storage.BeginTransaction();
        }

        /**
         * Rollback SQLite transaction
         */
        public Task<bool> RollbackTransaction()
        {
            return Storage.RollbackTransaction();
        }

        /**
         * Commit SQLite transaction
         */
        public Task<bool> CommitTransaction()
        {
            return Storage.CommitTransaction();
        }

        /// <summary>
        /// Gathers unsynchronized reports from the four per-type stores into one collection and
        /// orders it by Created ascending, so the oldest report comes first whatever its type.
        /// </summary>
        internal async Task<ReportCollection<Report>> GetAllUnsubmittedReports()
        {
            var allUnsynchronizedReports = new ReportCollection<Report>();

            var unsynchronizedAppVersionReports = await Storage.GetAllUnsynchronizedAppVersionReports();
            allUnsynchronizedReports.AddRange(unsynchronizedAppVersionReports);

            var unsynchronizedResourceLoginReports = await Storage.GetAllUnsynchronizedResourceLoginReports();
            allUnsynchronizedReports.AddRange(unsynchronizedResourceLoginReports);

            var unsynchronizedResourceLogoutReports = await Storage.GetAllUnsynchronizedResourceLogoutReports();
            allUnsynchronizedReports.AddRange(unsynchronizedResourceLogoutReports);

            var unsynchronizedClientInformationViewedReports = await Storage.GetAllUnsynchronizedClientInformaionViewedReports();
            allUnsynchronizedReports.AddRange(unsynchronizedClientInformationViewedReports);

            // Example: a login report created at 10:05 and an app version report created at 10:00
            // come out app version first, then login.
            allUnsynchronizedReports.Sort((b1, b2) => b1.Created.CompareTo(b2.Created)); ;

            return allUnsynchronizedReports;
        }

        /// <summary>
        /// Returns only the client ids of the resource's mappings of the given type.
        /// </summary>
        public async Task<List<string>> GetClientIDsConvenienceList(string resourceId, ClientConvenienceListType type)
        {
            var mappings = await Storage.GetClientConvenienceListMappings(resourceId, type);

            // LastVisited lists are sorted newest first (b2 compared with b1); other list types
            // keep the order storage returned.
            if(type == ClientConvenienceListType.LastVisited)
            {
                mappings.Sort((b1, b2) => b2.Created.CompareTo(b1.Created));
            }

            return mappings.Select(x => x.ClientId).ToList();
        }

        public async Task AddToClientConvenienceList(string resourceId, string clientId, ClientConvenienceListType type)
        {
#pragma warning disable CS0168 // Variable is declared but never used
            // Created is stamped with local time from TimeManager; this is the value the
            // LastVisited ordering in GetClientIDsConvenienceList sorts on.
            var result = await Storage.StoreClientConvenienceListMapping(new ClientConvenienceListMapping { ResourceId = resourceId, ClientId = clientId, Type = type, Created = TimeManager.GetTimeLocal() });
#pragma warning restore CS0168 // Variable is declared but never used
        }

        /// <summary>
        /// Resolves each client-to-group mapping to its group; mappings whose group is not found
        /// are skipped, so the result can hold fewer entries than there are mappings.
        /// </summary>
        public async Task<GroupCollection> GetGroupsForClient(string clientId)
        {
            var groupMappings = await Storage.GetGroupClientMappingsByClient(clientId);

            GroupCollection groups = new GroupCollection();
            foreach(var mapping in groupMappings)
            {
                var group = await Storage.GetGroupByObjectId(mapping.GroupId);
                if(group != null)
                    groups.Add(group);
            }
            return groups;

        }

        /// <summary>
        /// Makes the group's client mappings match clientIds: mappings for ids not in the list are
        /// removed, ids already mapped are left alone, and only the rest get new mappings. Example:
        /// stored {A, B}, wanted {B, C} removes A, keeps B and adds C.
        /// </summary>
        public async Task UpdateClientRelationsToGroup(string groupId, List<string> clientIds)
        {
            var currentGroupMappings = await Storage.GetGroupClientMappingsByGroup(groupId);

            List<string> currentClientIds = new List<string>();
            List<GroupClientMapping> mappingsToDelete = new List<GroupClientMapping>();
            List<GroupClientMapping> addedMappings = new List<GroupClientMapping>();

            foreach(var mapping in currentGroupMappings)
            {
                // Ids that stay are collected in currentClientIds so the second loop can skip
                // them.
                if (!clientIds.Contains(mapping.ClientId))
                {
                    mappingsToDelete.Add(mapping);
                    continue;
                }
                currentClientIds.Add(mapping.ClientId);
            }

            // Removals are written before additions; the call is made even when nothing is to be
            // removed.
            await Storage.RemoveGroupClientMappings(mappingsToDelete);

            foreach (var clientId in clientIds)
            {
                if (currentClientIds.Contains(clientId))
                    continue;

                GroupClientMapping mapping = new GroupClientMapping() { ClientId = clientId, GroupId = groupId };
                addedMappings.Add(mapping);
            }

            // Only ids not already mapped reach this store; new mappings carry just ClientId and
            // GroupId.
            await Storage.StoreGroupClientMappings(addedMappings);

        }

        public Task<GroupClientMappingCollection> GetClientGroupMappingsByGroup(string groupId)
        {
            return Storage.GetGroupClientMappingsByGroup(groupId);
        }

        /// <summary>
        /// Same lookup as GetGroupsForClient but from resource-to-group mappings; missing groups
        /// are skipped.
        /// </summary>
        public async Task<GroupCollection> GetGroupsForResource(string resourceId)
        {
            var groupMappings = await Storage.GetGroupResourceMappingsByResource(resourceId);

            GroupCollection groups = new GroupCollection();
            foreach (var mapping in groupMappings)
            {
                var group = await Storage.GetGroupByObjectId(mapping.GroupId);
                if (group != null)
                    groups.Add(group);
            }
            return groups;
        }


        /// <summary>
        /// Same comparison as UpdateClientRelationsToGroup applied to resource mappings: stored
        /// {R1, R2} with wanted {R2, R3} removes R1 and adds R3.
        /// </summary>
        public async Task UpdateResourceRelationsToGroup(string groupId, List<string> resourceIds)
        {
            var currentGroupMappings = await Storage.GetGroupResourceMappingsByGroup(groupId);

            List<string> currentResourceIds = new List<string>();
            List<GroupResourceMapping> mappingsToDelete = new List<GroupResourceMapping>();
            List<GroupResourceMapping> addedMappings = new List<GroupResourceMapping>();

            foreach (var mapping in currentGroupMappings)
            {
                if (!resourceIds.Contains(mapping.ResourceId))
                {
                    mappingsToDelete.Add(mapping);
                    continue;
                }
                currentResourceIds.Add(mapping.ResourceId);
            }

            // Removals are written before the new mappings are stored.
            await Storage.RemoveGroupResourceMappings(mappingsToDelete);

            foreach (var resourceId in resourceIds)
            {
                if (currentResourceIds.Contains(resourceId))
                    continue;

                GroupResourceMapping mapping = new GroupResourceMapping() { ResourceId = resourceId, GroupId = groupId };
                addedMappings.Add(mapping);
            }

            await Storage.StoreGroupResourceMappings(addedMappings);

        }

        public Task<OrganizationCollection> GetAllOrganizations()
        {
            return Storage.GetOrganzations();
        }

        /// <summary>
        /// Resolves each resource-to-organization mapping to its organization; mappings whose
        /// organization is not found are left out of the result.
        /// </summary>
        public async Task<OrganizationCollection> GetOrganizationsForResource(string resourceId)
        {

            Logger.Debug(DEBUG_TAG, "Getting organizations for resource " + resourceId, "GetOrganizationsForResource");
            var organizationMappings = await Storage.GetResourceOrganizationMappingsByResource(resourceId);

            OrganizationCollection organizations = new OrganizationCollection();
            foreach (var mapping in organizationMappings)
            {

                var org = await Storage.GetOrganizationByObjectId(mapping.OrganizationId);
                if (org != null)
                    organizations.Add(org);
            }
            return organizations;
        }

        public Task StoreResourceOrganizationMappings(ResourceOrganizationMappingCollection resourceOrganizationMappings)
        {
            return Storage.StoreResourceOrganizationMappings(resourceOrganizationMappings);
        }

    }
}
