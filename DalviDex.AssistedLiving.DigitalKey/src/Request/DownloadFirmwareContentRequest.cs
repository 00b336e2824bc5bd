/*
 * Downloads the content of one firmware that is already stored locally, attaches it to that
 * record, marks it as downloaded and stores it again. Besides the logged-in check from its base
 * class, it requires an internet connection. It fails with FirmwareFileNotAvailable when the id is
 * blank, the record is unknown or the online content is empty.
 */
using SharedCore.Exceptions;
using SharedCore.Request;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class DownloadFirmwareContentRequest : AbstractLoggedInRequest<GetFirmwareResponse, IDigitalKeySupportedCore>
    {
        public string FirmwareFileId { get; set; } = string.Empty;

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();
            if (!Core.ConnectionStatus.HasInternetConnection)
            {
                throw new SharedCoreException(SharedCoreErrorCode.NoInternetConnection);
            }
        }

        protected override async Task<GetFirmwareResponse> ProcessRequest()
        {
            // A null, empty or whitespace id fails here, before any model or network access.
            if (string.IsNullOrWhiteSpace(FirmwareFileId))
            {
                throw new DigitalKeyException(DigitalKeyErrorCode.FirmwareFileNotAvailable, "No firmware file id provided");
            }

            // Content is fetched only for a firmware the model already holds, so the local lookup
            // comes before the network call.
            FirmwareFile existingFirmware = await Core.DigitalKeyManager.Model.GetFirmwareFileByUUID(FirmwareFileId) ?? throw new DigitalKeyException(DigitalKeyErrorCode.FirmwareFileNotAvailable, "Firmware is missing");

            Core.DigitalKeyManager.LightHouseDriveConnector.Setup();

            Lighthouse.Response.JSONFirmwareFileResponse onlineFirmwaresResponse = await Core.DigitalKeyManager.LightHouseDriveConnector.GetFirmwareFile(FirmwareFileId);

            // Both a missing File object and blank content lead to the throw below, and the stored
            // record stays unchanged.
            if (onlineFirmwaresResponse.File != null && !string.IsNullOrWhiteSpace(onlineFirmwaresResponse.File.Content))
            {
                // ObjectId is set to the record's UUID, which ties the content to the firmware it
                // belongs to.
                existingFirmware.FileContent = new FirmwareFileContent
                {
                    ObjectId = existingFirmware.UUID,
                    Content = onlineFirmwaresResponse.File.Content
                };
                existingFirmware.HasDownloadedContent = true;
                await Core.DigitalKeyManager.Model.StoreFirmwareFile(existingFirmware);
            }
            else
            {
                throw new DigitalKeyException(DigitalKeyErrorCode.FirmwareFileNotAvailable, "Content is empty");
            }

            // Returns the same instance that was just stored, now carrying the content.
            return new GetFirmwareResponse
            {
                FirmwareFile = existingFirmware
            };
        }
    }
}
