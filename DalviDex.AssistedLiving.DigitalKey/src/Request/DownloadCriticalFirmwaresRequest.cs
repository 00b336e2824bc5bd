/*
 * Fetches the current list of critical firmware files online and replaces the locally stored
 * critical set with it. Previously stored critical entries are removed first. Each downloaded
 * entry is then stored, keeping the IsB3Fota value of any stored firmware with the same UUID. The
 * caller gets an empty response, and results are read back from the model.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Request;
using System.Collections.Generic;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class DownloadCriticalFirmwaresRequest : AbstractInitializedRequest<GetFirmwaresResponse, IDigitalKeySupportedCore>
    {
        private const string DEBUG_TAG = nameof(DownloadCriticalFirmwaresRequest);

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();
            // Checked before ProcessRequest runs, so no connector or model call happens while
            // offline.
            if (!Core.ConnectionStatus.HasInternetConnection)
            {
                throw new SharedCoreException(SharedCoreErrorCode.NoInternetConnection);
            }
        }

        protected override async Task<GetFirmwaresResponse> ProcessRequest()
        {
            Core.DigitalKeyManager.LightHouseDriveConnector.Setup();

            Logger.Info(DEBUG_TAG, "Checking online for Critical firmwares...");
            List<FirmwareFile> onlineFiles = await Core.DigitalKeyManager.LightHouseDriveConnector.GetAllCriticalFirmwares();

            // This runs before the existing files are read, so the UUID lookup below only sees
            // firmwares this call leaves in the model.
            await Core.DigitalKeyManager.Model.RemoveFirmwaresMarkedAsCritical();

            // Check if there are existing firmware files with matching UUID and preserve the isB3Fota property
            FirmwareFileCollection existingFirmwares = await Core.DigitalKeyManager.Model.GetAllFirmwareFiles();
            foreach (FirmwareFile onlineFirmware in onlineFiles)
            {
                // An online entry with no UUID match keeps the IsB3Fota value it arrived with;
                // either way it is stored on the next step.
                FirmwareFile matchingExistingFirmware = existingFirmwares.Find(fw => fw.UUID == onlineFirmware.UUID);
                if (matchingExistingFirmware != null)
                {
                    onlineFirmware.IsB3Fota = matchingExistingFirmware.IsB3Fota;
                }
                await Core.DigitalKeyManager.Model.StoreFirmwareFile(onlineFirmware);
            }

            Logger.Info(DEBUG_TAG, $"Downloaded {onlineFiles.Count} firmwares marked as Critical");

            // The response has no firmware data set.
            return new GetFirmwaresResponse();
        }
    }
}
