/*
 * Keeps two observable lists of firmware files in step with the model store, split by whether each
 * file already has downloaded content. Init loads every stored file once. After that, insert,
 * update, remove and clear events from the model's event manager re-read files by id and route
 * them through AddFirmware and RemoveFirmware, the only helpers that put files into or take them
 * out of the lists. Losing digital-key authorization empties both lists. The event and
 * authorization listeners are registered in the constructor, before Init can run.
 */
using Newtonsoft.Json;

using SharedResources.Resources;

using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Model.EventManager;
using EventManager = SharedCore.Model.EventManager;

using DalviDex.AssistedLiving.Model;
using ModelManager = DalviDex.AssistedLiving.DigitalKey.Model.ModelManager;

using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Comparers;
using DalviDex.AssistedLiving.DigitalKey.Authorization;

using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Authorization;

namespace DalviDex.AssistedLiving.DigitalKey.Firmwares
{
    public class FirmwareManager
    {
        private const string DEBUG_TAG = "FirmwareManager";

        private readonly ModelManager modelManager;

        internal FirmwareManager(ModelManager modelManager, IDigitalKeyAuthorization digitalKeyAuthorization)
        {
            this.modelManager = modelManager;

            // Both lists are built with the same file-name comparer and get a display name from
            // shared resources. AddFirmware puts each file into exactly one of them.
            DownloadedFirmwares = new ConcurrentObservableList<FirmwareFile>(new FirmwareFileNameComparer()) { Name = SharedResource.TextDownloaded };
            FirmwaresToDownload = new ConcurrentObservableList<FirmwareFile>(new FirmwareFileNameComparer()) { Name = SharedResource.TextAvailableForDownload };

            // Subscribing here lets the lists be emptied when the user is no longer authorized
            // (see the handler at the bottom).
            digitalKeyAuthorization.AuthorizationChanged += DigitalKeyAuthorization_AuthorizationChanged;

            // Listen for model insert changes
            modelManager.EventManager.ListenFor<FirmwareFile>(this, EventManager.EventType.Insert, string.Empty, OnFirmwareFileInsert);

            // Listen for model update changes
            modelManager.EventManager.ListenFor<FirmwareFile>(this, EventManager.EventType.Update, string.Empty, OnFirmwareFileUpdate);

            // Listen for model remove changes
            modelManager.EventManager.ListenFor<FirmwareFile>(this, EventManager.EventType.Remove, string.Empty, OnFirmwareFileRemove);

            // Listen for model clear changes
            modelManager.EventManager.ListenFor<FirmwareFile>(this, EventManager.EventType.Clear, string.Empty, OnFirmwareFileCleared);
        }

        public ConcurrentObservableList<FirmwareFile> DownloadedFirmwares { get; }

        public ConcurrentObservableList<FirmwareFile> FirmwaresToDownload { get; }

        internal async Task Init()
        {
            Logger.Info(DEBUG_TAG, "Firmware manager is initializing");

            // The logged count below is the size of this fetched collection, not of the lists
            // afterwards.
            FirmwareFileCollection firmwareFileCollection = await this.modelManager.GetAllFirmwareFiles();
            foreach (FirmwareFile firmwareFile in firmwareFileCollection)
            {
                this.AddFirmware(firmwareFile);
            }

            Logger.Info(DEBUG_TAG, $"Preloaded {firmwareFileCollection.Count} firmwares in total");
        }

        private async Task OnFirmwareFileInsert(Type modelType, EventManager.EventType eventType, string objectId)
        {
            Logger.Debug(DEBUG_TAG, $"OnFirmwareFileInsert with id {objectId}");

            // Model events carry only the object id, so the full file is read back from the model
            // before routing it.
            FirmwareFile insertedFirmewareFile = await this.modelManager.GetFirmwareFileByUUID(objectId);

            // If the file can't be read back, only a warning is logged and both lists stay as they
            // were.
            if (insertedFirmewareFile == null)
            {
                Logger.Warn(DEBUG_TAG, $"Inserted firmware with id {objectId} could not be found");
                return;
            }

            this.AddFirmware(insertedFirmewareFile);
        }

        private async Task OnFirmwareFileUpdate(Type modelType, EventManager.EventType eventType, string objectId)
        {
            Logger.Debug(DEBUG_TAG, $"OnFirmwareFileUpdate with id {objectId}");

            FirmwareFile updatedFirmwareFile = await this.modelManager.GetFirmwareFileByUUID(objectId);

            if (updatedFirmwareFile == null)
            {
                Logger.Warn(DEBUG_TAG, $"Updated firmware with id {objectId} could not be found");
                return;
            }

            // Removing by id from both lists before re-adding moves a file whose
            // HasDownloadedContent changed. For example, a file in FirmwaresToDownload that
            // finishes downloading is removed there (count 1) and added to DownloadedFirmwares. If
            // the lookup above returned null, the old entry is left in place.
            this.RemoveFirmware(objectId);
            this.AddFirmware(updatedFirmwareFile);
        }

        /// <summary>
        /// Runs synchronously and returns a completed task only to fit the async handler signature
        /// the event manager expects.
        /// </summary>
        private Task OnFirmwareFileRemove(Type modelType, EventManager.EventType eventType, string objectId)
        {
            Logger.Debug(DEBUG_TAG, $"OnFirmwareFileRemove with id {objectId}");

            int removeCount = this.RemoveFirmware(objectId);

            // A zero count means the id was in neither list, for example a file that was never
            // loaded.
            if (removeCount == 0)
            {
                Logger.Warn(DEBUG_TAG, $"Removed firmware with id {objectId} could not be found");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// A clear event drops every entry in both lists; objectId is not used.
        /// </summary>
        private Task OnFirmwareFileCleared(Type modelType, EventManager.EventType eventType, string objectId)
        {
            Logger.Info(DEBUG_TAG, $"OnFirmwareFileCleared - Clearing firmwares");

            DownloadedFirmwares.Clear();
            FirmwaresToDownload.Clear();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Single routing rule: files with downloaded content go to DownloadedFirmwares, all others
        /// to FirmwaresToDownload.
        /// </summary>
        private void AddFirmware(FirmwareFile firmwareFile)
        {
            if (firmwareFile.HasDownloadedContent)
            {
                DownloadedFirmwares.Add(firmwareFile);
            }
            else
            {
                FirmwaresToDownload.Add(firmwareFile);
            }
        }

        private int RemoveFirmware(string fileUUID)
        {
            // Matches on ObjectId in both lists and sums the counts, so the caller can tell "not
            // found anywhere" (0) from a real removal.
            int removedCount = DownloadedFirmwares.RemoveAll(file => file.ObjectId == fileUUID);
            removedCount += FirmwaresToDownload.RemoveAll(file => file.ObjectId == fileUUID);
            return removedCount;
        }

        private Task DigitalKeyAuthorization_AuthorizationChanged(AuthorizationChangedEventArgs eventArgs)
        {
            // Only the loss of authorization acts here. Becoming authorized again does not reload
            // the lists, because Init is not called from this handler.
            if (!eventArgs.IsAuthorized)
            {
                Logger.Info(DEBUG_TAG, "Not authorized anymore. Clearing firmwares...");

                this.DownloadedFirmwares.Clear();
                this.FirmwaresToDownload.Clear();
            }
            return Task.CompletedTask;
        }
    }
}
