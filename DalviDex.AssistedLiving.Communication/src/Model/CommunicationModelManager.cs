/*
 * Keeps the communication module's cached data in local SQLite storage: online devices and their
 * resource mappings, administration messages with their receiver and read-by mappings, and pending
 * read-by reports. Store methods write mappings and messages separately, and read methods join
 * them back per resource. As a result, a message appears for a resource only through a receiver
 * mapping.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using SharedCore.Exceptions;
using SharedCore.Logging;

using SharedCore.Model;
using SharedCore.Storage.BaseSQLite;
using SharedCore.Time;
using DalviDex.AssistedLiving.Communication.Model.Reports;
using DalviDex.AssistedLiving.Communication.Settings;
using DalviDex.AssistedLiving.Communication.Storage;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Reports;

using CommunicationSettings = DalviDex.AssistedLiving.Communication.Settings.CommunicationSettingTypes;
#endregion

namespace DalviDex.AssistedLiving.Communication.Model
{
    /// <summary>
    /// Implementation of <see cref="AbstractModelManager"/>
    /// 
    /// Holds the communication model data and keeps it in local storage.
    /// </summary>
    public class CommunicationModelManager : AbstractModelManager
    {
        #region ---------- Private variables ---------------------------------------------------- //
        //+ Debug tag variables
        private const string DEBUG_TAG = "CommunicationModelManager";

        /// <summary>
        /// Built in the constructor from the same SQLite storage handed to the base class; every
        /// read and write here goes through it.
        /// </summary>
        private readonly CommunicationStorage storage;

        #endregion
        #region ---------- Constructors --------------------------------------------------------- //

        internal CommunicationModelManager(IBaseSQLiteStorage baseSQLiteStorage, SharedCore.Settings.ISettingsManager settings) : base(baseSQLiteStorage, settings)
        {
            storage = new CommunicationStorage(baseSQLiteStorage);
        }

        #endregion

        internal Task ClearDatabase()
        {
            // The timestamps are set to DateTime.MinValue, the earliest possible time. These
            // settings change before the storage clear starts, so they are reset even if the clear
            // then fails.
            settingsManager.UpdateCoreSetting(CommunicationSettings.LastOnlineResourcesRefresh, DateTime.MinValue);
            settingsManager.UpdateCoreSetting(CommunicationSettings.AdministrationMessagesLastRefresh, DateTime.MinValue);
            settingsManager.UpdateCoreSetting(CommunicationSettings.AdministrationMessagesLastBackendRefresh, DateTime.MinValue);
            return storage.ClearDatabase();
        }

        #region ---------- Methods for receiving stored data from cache ------------------------- //

        /// <summary>
        /// Builds one status for each resource that has at least one stored mapping, marks it
        /// online and merges its devices' app types. Example: mappings (R1, D1, HomeCare), (R1, D1,
        /// PI) and (R1, D2, SeniorLiving) give R1 with D1 using HomeCare and PI, and D2 using
        /// SeniorLiving. A resource with no mappings is not returned.
        /// </summary>
        internal async Task<ResourceOnlineStatusCollection> GetAllOnlineResources(ResourceCollection availableResouces)
        {
            Logger.Debug(DEBUG_TAG, "Loading ResourceOnlineStatus from storage");

            ResourceOnlineStatusCollection resourceOnlineStatusCollection = new ResourceOnlineStatusCollection();
            ResourceOnlineStatusMappingsCollection resourceOnlineStatusMappings = await this.storage.GetAllResourceOnlineStatusMappings();
            var allOnlineDevices = await this.GetAllOnlineDevices();

            foreach (var resourceOnlineStatusMappingGroup in resourceOnlineStatusMappings.GroupBy(x => x.ResourceId))
            {
                // The resource is marked online even when none of its mapped devices is found in
                // storage, which leaves OnlineDevice empty.
                ResourceOnlineStatus resourceOnlineStatus = new ResourceOnlineStatus()
                {
                    IsOnline = true,
                    Resource = availableResouces.Find(r => r.ObjectId == resourceOnlineStatusMappingGroup.Key)
                };

                foreach (var resourceOnlineStatusMapping in resourceOnlineStatusMappingGroup.ToList())
                {
                    // A device has one mapping per app type. Once its first mapping has added it,
                    // later mappings for the same device are skipped.
                    if (resourceOnlineStatus.OnlineDevice.Any(device => device.ObjectId == resourceOnlineStatusMapping.OnlineDeviceId))
                    {
                        continue;
                    }

                    var onlineDevice = allOnlineDevices.Find(d => d.ObjectId == resourceOnlineStatusMapping.OnlineDeviceId);

                    // Mappings whose device id matches no stored online device are dropped.
                    if (onlineDevice != null)
                    {
                        // Cloning means the app types are added to a copy, so the stored device
                        // and other resources sharing it are unchanged. The clone keeps any app
                        // types the stored device already had.
                        onlineDevice = (OnlineDevice)onlineDevice.Clone();

                        // Collects the app type of every mapping in this group for this device,
                        // including the current one.
                        var appInUses = resourceOnlineStatusMappingGroup.Where(d => d.OnlineDeviceId == resourceOnlineStatusMapping.OnlineDeviceId).Select(x => x.AppType);
                        onlineDevice.AppInUses.AddRange(appInUses);

                        resourceOnlineStatus.OnlineDevice.Add(onlineDevice);
                    }
                }

                resourceOnlineStatusCollection.Add(resourceOnlineStatus);
            }

            Logger.Debug(DEBUG_TAG, $"Found {resourceOnlineStatusCollection.Count} Online Resources");

            return resourceOnlineStatusCollection;
        }


        internal Task<List<OnlineDevice>> GetAllOnlineDevices()
        {
            return this.storage.GetAllOnlineDevice();
        }

        internal Task<OnlineDevice> GetOnlineDeviceByObjectId(string objectId)
        {
            return this.storage.GetOnlineDeviceByObjectId(objectId);
        }

        /// <summary>
        /// Returns null when the resource has no receiver mapping for the message, so messages not
        /// addressed to it stay hidden. Unlike GetAllAdministrationMessages, no ValidTo filter is
        /// applied here.
        /// </summary>
        internal async Task<AdministrationMessage> GetAdministrationMessageByMessageId(string resourceId, string messageId)
        {
            AdministrationMessageReceiverMappingCollection adminMessageReceiverMappings = await storage.GetAdministrationMessageReceiverMappings(resourceId);

            var receiverMappings = adminMessageReceiverMappings.Where(mapping => mapping.MessageId == messageId);

            if (receiverMappings.Count() == 0)
            {
                return null;
            }

            AdministrationMessageReadByMappingCollection administrationMessageReadByMappings = await storage.GetAdministrationMessageReadByMappings(resourceId);

            var readMessageIdMappings = administrationMessageReadByMappings.Where(mapping => mapping.MessageId == messageId);

            AdministrationMessage message = await storage.GetAdministrationMessage(messageId);

            // The message is marked read when any read-by mapping for this resource names it. A
            // null message from storage is returned as null.
            if (message != null && readMessageIdMappings.Count() > 0)
            {
                message.IsReadByLoggedInResource = true;
            }

            return message;
        }

        /// <summary>
        /// Returns the messages addressed to the resource that are still valid today, each flagged
        /// read or unread for that resource.
        /// </summary>
        internal async Task<AdministrationMessageCollection> GetAllAdministrationMessages(string resourceId)
        {
            Logger.Debug(DEBUG_TAG, "Loading administration messages from storage");

            AdministrationMessageCollection administrationMessages = new AdministrationMessageCollection();
            AdministrationMessageReadByMappingCollection readByMappings = await storage.GetAdministrationMessageReadByMappings(resourceId);
            AdministrationMessageReceiverMappingCollection adminMessageReceiverMappings = await storage.GetAdministrationMessageReceiverMappings(resourceId);

            List<string> readMessageIds = readByMappings.Select(mapping => mapping.MessageId).ToList();
            List<string> messageIds = adminMessageReceiverMappings.Select(mapping => mapping.MessageId).ToList();
            List<AdministrationMessage> adminMessages = await storage.GetAdministrationMessages();

            // Only dates are compared, so time of day is ignored on both sides. A message whose
            // ValidTo falls today is kept; one from yesterday is dropped.
            DateTime currentDate = TimeManager.GetTimeUTC().Date;
            // Remove runs only for messages that pass the date check. It both tests membership and
            // consumes one matching receiver id, so a message with no receiver mapping for this
            // resource is left out.
            administrationMessages.AddRange(adminMessages.FindAll(message => (currentDate <= message.ValidTo.Date) && messageIds.Remove(message.ObjectId)));

            foreach (AdministrationMessage administrationMessage in administrationMessages)
            {
                // Remove returns true only if the id was in the read list, so unread messages are
                // explicitly set to false rather than keeping an earlier value.
                administrationMessage.IsReadByLoggedInResource = readMessageIds.Remove(administrationMessage.ObjectId);
            }

            Logger.Debug(DEBUG_TAG, $"Found {administrationMessages.Count} administration messages");

            return administrationMessages;
        }

        internal Task<ReportCollection<AdministrationMessageReadByReport>> GetAllUnsynchronizedAdministrationMessageReadByReports()
        {
            return storage.GetAllUnsynchronizedAdministrationMessageReadByReports();
        }

        internal async Task RemoveReport(Report report)
        {
            // Only AdministrationMessageReadByReport is handled and any other type throws. A null
            // report reaches default and fails on report.GetType() with a NullReferenceException.
            switch (report)
            {
                case AdministrationMessageReadByReport readByReport:
                    await storage.RemoveAdministrationMessageReadByReport(readByReport.ObjectId);
                    break;

                default:
                    throw new SharedCoreException(SharedCoreErrorCode.Unknown, "Failed remove report. Type not supported; " + report.GetType().FullName);
            }
        }

        #endregion

        #region ---------- Methods for storing data in local storage ---------------------------- //

        internal Task StoreOnlineDevices(List<OnlineDevice> deviceCollection)
        {
            return this.storage.StoreOnlineDevices(deviceCollection);
        }

        internal Task StoreOnlineResourceMappings(ResourceOnlineStatusMappingsCollection resourceOnlineStatusMappingsCollection)
        {
            return this.storage.StoreResourceOnlineStatusMappings(resourceOnlineStatusMappingsCollection);
        }

        internal async Task StoreAdministrationMessage(AdministrationMessage administrationMessage)
        {
            // Existing mappings for this message are removed first. The stored mappings are then
            // replaced by the message's current Receivers and ReadBy rather than added to.
            await storage.RemoveAdministrationReadByMappingByMessageId(administrationMessage.ObjectId);
            await storage.RemoveAdministrationReceiverMappingByMessageId(administrationMessage.ObjectId);

            await storage.StoreAdministrationMessageReceiverMappings(administrationMessage.Receivers);
            await storage.StoreAdministrationMessageReadByMappings(administrationMessage.ReadBy);
            await storage.StoreAdministrationMessage(administrationMessage);
        }

        internal async Task StoreAdministrationMessages(AdministrationMessageCollection administrationMessages)
        {
            Logger.Debug(DEBUG_TAG, $"Storing {administrationMessages.Count} AdministrationMessage");

            // Flattens every message's Receivers into one list, so all of them are written in a
            // single storage call.
            var receiverMappings = administrationMessages.Select(message => message.Receivers).SelectMany(mappings => mappings).ToList();

            Logger.Info(DEBUG_TAG, "Storing " + receiverMappings.Count() + " AdministrationMessageReceiverMapping");

            // Unlike StoreAdministrationMessage, which removes only one message's mappings, this
            // asks storage to delete existing data before writing.
            await storage.StoreAdministrationMessageReceiverMappings(receiverMappings, deleteExistingData: true);

            var readByMappings = administrationMessages.Select(message => message.ReadBy).SelectMany(mappings => mappings).ToList();

            Logger.Info(DEBUG_TAG, "Storing " + readByMappings.Count() + " AdministrationMessageReadByMapping");

            await storage.StoreAdministrationMessageReadByMappings(readByMappings, deleteExistingData: true);

            await storage.StoreAdministrationMessages(administrationMessages);
        }


        internal async Task StoreAdministrationMessageReadByMapping(AdministrationMessageReadByMapping administrationmessageReadByMapping)
        {
            await storage.StoreAdministrationMessageReadByMapping(administrationmessageReadByMapping);
            // The Updated event is sent only after the mapping write has completed, so a listener
            // that reloads the message finds the new mapping.
            this.EventManager.Send<AdministrationMessage>(SharedCore.Model.EventManager.EventType.Updated, administrationmessageReadByMapping.MessageId);
        }

        internal async Task StoreReport(Report report)
        {
            // Supports the same single report type as RemoveReport; any other type throws with its
            // type name in the message.
            switch (report)
            {
                case AdministrationMessageReadByReport readByReport:
                    await storage.StoreAdministrationMessageReadByReport(readByReport);
                    break;

                default:
                    throw new SharedCoreException(SharedCoreErrorCode.Unknown, "Failed storing report. Type not supported; " + report.GetType().FullName);
            }
        }
        #endregion
    }
}
