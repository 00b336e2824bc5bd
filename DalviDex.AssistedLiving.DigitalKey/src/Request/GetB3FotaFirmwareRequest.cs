/*
 * Finds the cached B3Fota firmware that should upgrade a given lock, or none. Downloaded firmwares
 * are narrowed step by step: B3Fota only, bootloader-bundled content removed, then the shared
 * lock-compliance helper applied. The survivors are compared against the lock's current software
 * version. If the lock cannot be found, the response goes back without a firmware file.
 */
using SharedCore.Logging;
using System.Threading.Tasks;

using Model = DalviDex.AssistedLiving.DigitalKey.Model;
using Response = DalviDex.AssistedLiving.DigitalKey.Response;
using Helpers = DalviDex.AssistedLiving.DigitalKey.Helpers;

using SoftwareVersion = SharedCore.Model.SoftwareVersion;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class GetB3FotaFirmwareRequest : DalviDex.AssistedLiving.Request.AbstractLoggedInRequest<Response.GetFirmwareResponse, IDigitalKeySupportedCore>
    {
        private const string DEBUG_TAG = "GetB3FotaFirmware";

        public string LockId { get; set; } = string.Empty;

        protected override async Task<Response.GetFirmwareResponse> ProcessRequest()
        {
            Logger.Debug(DEBUG_TAG, $"Gathering a list of B3Fota firmwares...");

            var response = new Response.GetFirmwareResponse();
            // FindAll returns a new list, so the filtering here and on the next call does not
            // change the manager's downloaded collection.
            var availableCachedFirmwares = Core.DigitalKeyManager.FirmwareManager.DownloadedFirmwares.FindAll(firmware => firmware.IsB3Fota);

            availableCachedFirmwares = availableCachedFirmwares.FindAll(
                firmware => firmware.ContentType != Model.FirmwareContentType.BootloaderBundledFirmware);

            // The lock is looked up only after the list is built; a null result skips all version
            // matching.
            var lockDevice = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);

            if (lockDevice != null)
            {
                availableCachedFirmwares = Helpers.FirmwareHelpers.FilterLockCompliantFirmwares(availableCachedFirmwares, lockDevice);

                Logger.Debug(DEBUG_TAG, $"Post-filtering, there are now {availableCachedFirmwares.Count} firmwares in left");
                Logger.Info(DEBUG_TAG, $"Got {availableCachedFirmwares.Count} B3Fota firmwares for lock {lockDevice.SerialNumber} Current version: {lockDevice.SoftwareVersion}");

                SoftwareVersion highestValidVersion = null;

                foreach (var firmware in availableCachedFirmwares)
                {
                    Logger.Info(DEBUG_TAG, $"Checking if we shall use firmware: {firmware.Name}");

                    var current = Helpers.FirmwareHelpers.ExtractFirmwareVersion(firmware);

                    // A firmware is a candidate only if its version parses as valid, has the same
                    // major as the lock, and has a strictly higher minor; a different major, such
                    // as 3.0 for a lock on 2.3, is never offered.
                    if (current.IsValid && lockDevice.SoftwareVersion.Major == current.Major && lockDevice.SoftwareVersion.Minor < current.Minor)
                    {
                        // This keeps the highest minor, and a tie keeps the firmware seen first;
                        // with the lock on 2.3 and firmwares 2.5 and 2.7, the 2.7 file is chosen.
                        if (highestValidVersion == null || highestValidVersion.Minor < current.Minor)
                        {
                            response.FirmwareFile = firmware;
                            highestValidVersion = current;
                        }
                    }
                }
            }

            // FirmwareFile is left unset when no firmware qualifies.
            return response;
        }
    }
}
