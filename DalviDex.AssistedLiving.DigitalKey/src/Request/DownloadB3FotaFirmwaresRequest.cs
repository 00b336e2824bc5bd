/*
 * Refreshes the locally stored B3Fota firmware files from the LightHouseDrive connector and
 * requires an internet connection first. ProcessRequest sets up the connector, fetches the online
 * list, removes the current B3Fota-marked firmwares and then reads the firmwares that remain. It
 * then stores each online file, copying IsCritical from any stored firmware that has the same
 * UUID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class DownloadB3FotaFirmwaresRequest : SharedCore.Request.AbstractInitializedRequest<GetFirmwaresResponse, IDigitalKeySupportedCore>
    {
        private const string DEBUG_TAG = "DownloadB3FotaFirmwaresRequest";

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // Without internet the request throws here, before ProcessRequest is reached.
            if (!Core.ConnectionStatus.HasInternetConnection)
            {
                throw new SharedCore.Exceptions.SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.ConnectivityNoInternetConnection);
            }
        }

        protected override async Task<GetFirmwaresResponse> ProcessRequest()
        {
            Core.DigitalKeyManager.LightHouseDriveConnector.Setup();
            Logger.Info(DEBUG_TAG, "Checking online for B3Fota firmwares...");
            List<FirmwareFile> onlineFiles = await Core.DigitalKeyManager.LightHouseDriveConnector.GetAllB3FotaFirmwares();

            // Remove all firmwares currently marked as B3Fota
            // We want to make sure that no markings are invalid
            await Core.DigitalKeyManager.Model.RemoveFirmwaresMarkedAsB3Fota();

            // This read comes after the removal step, so it reflects the store as that step left
            // it.
            var existingFirmwares = await Core.DigitalKeyManager.Model.GetAllFirmwareFiles();
            foreach (FirmwareFile onlineFirmware in onlineFiles)
            {
                // List.Find returns the first firmware whose UUID matches, or null if none does.
                var info = existingFirmwares.Find(fw => fw.UUID == onlineFirmware.UUID);

                if (info != null)
                {
                    // The locally stored IsCritical value takes precedence over the online value.
                    onlineFirmware.IsCritical = info.IsCritical;
                } 

                await Core.DigitalKeyManager.Model.StoreFirmwareFile(onlineFirmware);
            }

            Logger.Info(DEBUG_TAG, $"Downloaded {onlineFiles.Count} firmwares marked as B3Fota");

            // The response carries no data; the results live only in the model.
            return new GetFirmwaresResponse();
        }
    }
}
