/*
 * Wraps the inherited shared SQLite storage with typed reads and writes for each table of the
 * module, and every generic call pairs a SQLite row type with its model type. The bulk stores of
 * devices, status mappings and messages replace their whole table, while single-object stores
 * insert or update. Receivers and readers live in their own tables keyed by message and resource
 * id. A message, its receivers and its readers are therefore written and removed by separate calls
 * that the callers keep in step. Unsubmitted read reports are found through the base class's
 * report lookup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Communication.Model.Reports;
using DalviDex.AssistedLiving.Communication.Storage.Reports;
using DalviDex.AssistedLiving.Communication.Storage.StorageModel;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Storage.SQLite;
using SharedCore.Logging;
using SharedCore.Storage.BaseSQLite;

namespace DalviDex.AssistedLiving.Communication.Storage
{
    /// <summary>
    /// Local store of the communication module, in the shared SQLite database: online devices and
    /// which resource uses which app on them, administration messages with their receivers and
    /// readers, and the queued read reports.
    /// </summary>
    internal class CommunicationStorage : AbstractAssistedLivingStorage
    {
        private const string DEBUG_TAG = "CommunicationStorage";

        public CommunicationStorage(IBaseSQLiteStorage baseSQLiteStorage) : base(baseSQLiteStorage)
        {
        }

        /// <summary>
        /// Empties every table of the module, the queued read reports included.
        /// </summary>
        internal async Task ClearDatabase()
        {
            // The tables are emptied one after another, so a failure partway leaves the later
            // tables untouched.
            await storage.ClearTable<SQLiteOnlineDevice, OnlineDevice>();
            await storage.ClearTable<SQLiteResourceOnlineStatusMappings, ResourceOnlineStatusMappings>();
            await storage.ClearTable<SQLiteAdministrationMessage, AdministrationMessage>();
            await storage.ClearTable<SQLiteAdministrationMessageReceiverMapping, AdministrationMessageReceiverMapping>();
            await storage.ClearTable<SQLiteAdministrationMessageReadByMapping, AdministrationMessageReadByMapping>();
            await storage.ClearTable<SQLiteAdministrationMessageReadByReport, AdministrationMessageReadByReport>();
        }

        #region Online devices and resources

        internal Task<ResourceOnlineStatusMappingsCollection> GetAllResourceOnlineStatusMappings()
        {
            // A null filter selects every row.
            return storage.FindAndExtractObjects<SQLiteResourceOnlineStatusMappings, ResourceOnlineStatusMappings, ResourceOnlineStatusMappingsCollection>(null);
        }

        internal Task<List<OnlineDevice>> GetAllOnlineDevice()
        {
            return storage.FindAndExtractObjects<SQLiteOnlineDevice, OnlineDevice, List<OnlineDevice>>(null);
        }

        internal Task<OnlineDevice> GetOnlineDeviceByObjectId(string objectId)
        {
            return storage.FindAndExtractObject<SQLiteOnlineDevice, OnlineDevice>(objectId);
        }

        /// <summary>
        /// The list is the whole set the server knows: the table is emptied first.
        /// </summary>
        internal async Task StoreOnlineDevices(List<OnlineDevice> onlineDevices)
        {
            // A null list fails here on Count, before the table is cleared, so the stored devices
            // stay as they were.
            Logger.Debug(DEBUG_TAG, $"Storing online devices (count: {onlineDevices.Count})");
            // Clearing and inserting are two separate steps, so if the insert fails the table is
            // left empty.
            await storage.ClearTable<SQLiteOnlineDevice, OnlineDevice>();
            await storage.BulkInsertObjects<SQLiteOnlineDevice, OnlineDevice>(onlineDevices);
        }

        /// <summary>
        /// The mappings are the whole set the server knows: the table is emptied first.
        /// </summary>
        internal async Task StoreResourceOnlineStatusMappings(ResourceOnlineStatusMappingsCollection mappings)
        {
            // A null collection fails here before the clear, which leaves the stored mappings as
            // they were.
            Logger.Debug(DEBUG_TAG, $"Storing online status mappings (count: {mappings.Count})");
            await storage.ClearTable<SQLiteResourceOnlineStatusMappings, ResourceOnlineStatusMappings>();
            await storage.BulkInsertObjects<SQLiteResourceOnlineStatusMappings, ResourceOnlineStatusMappings>(mappings);
        }

        #endregion

        #region Administration messages

        internal Task<AdministrationMessage> GetAdministrationMessage(string messageId)
        {
            return storage.FindAndExtractObject<SQLiteAdministrationMessage, AdministrationMessage>(messageId);
        }

        internal Task<List<AdministrationMessage>> GetAdministrationMessages()
        {
            return storage.FindAndExtractObjects<SQLiteAdministrationMessage, AdministrationMessage, List<AdministrationMessage>>(null);
        }

        internal async Task StoreAdministrationMessage(AdministrationMessage administrationMessage)
        {
            // Unlike StoreAdministrationMessages, this leaves every other stored message in place.
            await storage.InsertOrUpdateObject<SQLiteAdministrationMessage, AdministrationMessage>(administrationMessage);
        }

        /// <summary>
        /// The messages are the whole set the server knows: the table is emptied first.
        /// </summary>
        internal async Task StoreAdministrationMessages(AdministrationMessageCollection administrationMessages)
        {
            // Only the message table is emptied. The receiver and reader tables keep their rows
            // until their own store or remove calls run.
            await storage.ClearTable<SQLiteAdministrationMessage, AdministrationMessage>();
            await storage.BulkInsertObjects<SQLiteAdministrationMessage, AdministrationMessage>(administrationMessages);
        }

        internal Task<AdministrationMessageReceiverMappingCollection> GetAdministrationMessageReceiverMappings(string resourceId)
        {
            // Example: for resource R, this returns one mapping per message addressed to R, across
            // all messages.
            return storage.FindAndExtractObjects<SQLiteAdministrationMessageReceiverMapping, AdministrationMessageReceiverMapping, AdministrationMessageReceiverMappingCollection>(m => m.ResourceId == resourceId);
        }

        internal Task<AdministrationMessageReadByMappingCollection> GetAdministrationMessageReadByMappings(string resourceId)
        {
            // This returns one mapping per message that the resource has read.
            return storage.FindAndExtractObjects<SQLiteAdministrationMessageReadByMapping, AdministrationMessageReadByMapping, AdministrationMessageReadByMappingCollection>(m => m.ResourceId == resourceId);
        }

        /// <summary>
        /// With deleteExistingData the mappings replace every stored mapping of every message.
        /// </summary>
        internal async Task StoreAdministrationMessageReceiverMappings(List<AdministrationMessageReceiverMapping> mappings, bool deleteExistingData = false)
        {
            // Without the flag, the mappings are added to those already stored, and this method
            // does no check for existing rows.
            if (deleteExistingData)
            {
                await storage.ClearTable<SQLiteAdministrationMessageReceiverMapping, AdministrationMessageReceiverMapping>();
            }
            await storage.BulkInsertObjects<SQLiteAdministrationMessageReceiverMapping, AdministrationMessageReceiverMapping>(mappings);
        }

        internal async Task StoreAdministrationMessageReadByMappings(List<AdministrationMessageReadByMapping> mappings, bool deleteExistingData = false)
        {
            // Without the flag, the mappings are added to those already stored, and this method
            // does no check for existing rows.
            if (deleteExistingData)
            {
                await storage.ClearTable<SQLiteAdministrationMessageReadByMapping, AdministrationMessageReadByMapping>();
            }
            await storage.BulkInsertObjects<SQLiteAdministrationMessageReadByMapping, AdministrationMessageReadByMapping>(mappings);
        }

        /// <summary>
        /// One row per message and reader: reading a message twice keeps one mapping.
        /// </summary>
        internal async Task StoreAdministrationMessageReadByMapping(AdministrationMessageReadByMapping mapping)
        {
            // The predicate finds the existing row by the message and resource pair instead of by
            // object id.
            await storage.InsertOrUpdateObject<SQLiteAdministrationMessageReadByMapping, AdministrationMessageReadByMapping>(mapping,
                m => m.MessageId == mapping.MessageId && m.ResourceId == mapping.ResourceId);
        }

        internal Task RemoveAdministrationReceiverMappingByMessageId(string messageId)
        {
            // This removes every receiver row of one message, whatever the resource.
            return storage.FindAndRemoveObjects<SQLiteAdministrationMessageReceiverMapping, AdministrationMessageReceiverMapping>(m => m.MessageId == messageId);
        }

        internal Task RemoveAdministrationReadByMappingByMessageId(string messageId)
        {
            // This removes every reader row of one message, whatever the resource.
            return storage.FindAndRemoveObjects<SQLiteAdministrationMessageReadByMapping, AdministrationMessageReadByMapping>(m => m.MessageId == messageId);
        }

        #endregion

        #region Reports

        internal Task<ReportCollection<AdministrationMessageReadByReport>> GetAllUnsynchronizedAdministrationMessageReadByReports()
        {
            // Which reports count as unsubmitted is decided by the base class's lookup.
            return FindAndExtractUnsubmittedReports<SQLiteAdministrationMessageReadByReport, AdministrationMessageReadByReport, ReportCollection<AdministrationMessageReadByReport>>();
        }

        internal async Task StoreAdministrationMessageReadByReport(AdministrationMessageReadByReport report)
        {
            // Storing a report that is already stored updates it instead of adding a second row.
            await storage.InsertOrUpdateObject<SQLiteAdministrationMessageReadByReport, AdministrationMessageReadByReport>(report);
        }

        internal async Task RemoveAdministrationMessageReadByReport(string reportId)
        {
            // The report is removed by its own id.
            await storage.FindAndRemoveObject<SQLiteAdministrationMessageReadByReport, AdministrationMessageReadByReport>(reportId);
        }

        #endregion
    }
}
