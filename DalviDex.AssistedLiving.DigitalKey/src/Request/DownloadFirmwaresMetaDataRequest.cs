/*
 * Syncs the locally stored firmware list with the firmware metadata offered online. After
 * confirming an internet connection, it fetches the online metadata and keeps local entries that
 * already have content and are still listed online. It stores every other online entry, then
 * deletes local entries, with or without content, that the online list no longer has.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Response;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class DownloadFirmwaresMetaDataRequest : AbstractInitializedRequest<GetFirmwaresResponse, IDigitalKeySupportedCore>
    {
        private const string DEBUG_TAG = nameof(DownloadFirmwaresMetaDataRequest);

        /// <summary>
        /// Runs the base checks first, then fails with NO_INTERNET_CONNECTION_AVAILABLE before any
        /// online call is attempted.
        /// </summary>
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();
            if (!Core.ConnectionStatus.HasInternetConnection)
            {
                throw new SharedCoreException(SharedCoreErrorCode.NO_INTERNET_CONNECTION_AVAILABLE);
            }
        }

        protected override async Task<GetFirmwaresResponse> ProcessRequest()
        {
            Logger.Debug(DEBUG_TAG, "Checking online for firmwares...");

            // Setup is called on the connector before the metadata fetch that uses it.
            Core.DigitalKeyManager.LightHouseDriveConnector.Setup();
            var onlineFiles = await Core.DigitalKeyManager.LightHouseDriveConnector
                .GetFirmwareMetaDataByDriveLabels();
            Logger.Debug(DEBUG_TAG, $"Downloaded {onlineFiles.Count} firmwares without content");

            var allFirmwares = await Core.DigitalKeyManager.Model.GetAllFirmwareFiles();
            var oldDownloadedFirmwares = allFirmwares.FindAll(firmware => firmware.HasDownloadedContent);
            var oldFirmwaresToDownload = allFirmwares.FindAll(firmware => !firmware.HasDownloadedContent);
            // Matching uses the firmware type's own equality, and Intersect yields the online
            // instances rather than the local ones.
            var alreadyDownloadedFiles = onlineFiles
                .Intersect( oldDownloadedFirmwares )
                .ToList();
            Logger.Debug(DEBUG_TAG, $"{alreadyDownloadedFiles.Count()} out of {onlineFiles.Count} firmwares are already downloaded with content");
            
            // From here on, onlineFiles holds only entries not yet stored with content; the store
            // loop and the later Except both depend on this trimmed list. Example: online A, B, C
            // with A stored with content locally leaves B and C to be stored.
            onlineFiles.RemoveAll(firmware => alreadyDownloadedFiles.Contains(firmware));
            
            foreach(var firmware in onlineFiles) {
                await Core.DigitalKeyManager.Model.StoreFirmwareFile( firmware );
            }
            
            // Local entries with content that matched nothing online are deleted by UUID.
            var downloadedFirmwaresToRemove = oldDownloadedFirmwares
                .Except( alreadyDownloadedFiles )
                .ToList();
            foreach(var alreadyDownloaded in downloadedFirmwaresToRemove) {
                await Core.DigitalKeyManager.Model.RemoveFirmwareFileByUUID( alreadyDownloaded.UUID );
            }
            
            Logger.Debug(DEBUG_TAG, $"Removed {downloadedFirmwaresToRemove.Count()} already downloaded firmwares with content that are not available on the server anymore");

            // Local metadata-only entries missing from the trimmed online list are deleted.
            var metaDataFirmwaresToRemove = oldFirmwaresToDownload
                .Except( onlineFiles )
                .ToList();
            foreach(var firmware in metaDataFirmwaresToRemove) {
                await Core.DigitalKeyManager.Model.RemoveFirmwareFileByUUID( firmware.UUID );
            }
            Logger.Debug(DEBUG_TAG, $"Removed {metaDataFirmwaresToRemove.Count()} already downloaded firmwares without content that are not available on the server anymore");
            
            
            // The response carries no data; the outcome lives only in the model's stored firmware
            // files.
            return new GetFirmwaresResponse();
        }
    }
}
