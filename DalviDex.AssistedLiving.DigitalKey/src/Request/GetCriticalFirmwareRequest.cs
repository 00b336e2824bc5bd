using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Model;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Picks the downloaded critical firmware to install in a lock: among the critical files that
    /// fit the lock's model and major version, the highest version above the lock's own. Nothing
    /// is fetched here; the response holds no file when none fits.
    /// </summary>
    public class GetCriticalFirmwareRequest : AbstractLoggedInRequest<GetFirmwareResponse, IDigitalKeySupportedCore>
    {
        private const string DEBUG_TAG = "GetCriticalFirmware";

        public string LockId { get; set; } = string.Empty;

        protected override async Task<GetFirmwareResponse> ProcessRequest()
        {
            var response = new GetFirmwareResponse();
            var availableCachedFirmwares = Core.DigitalKeyManager.FirmwareManager.DownloadedFirmwares.FindAll(firmware => firmware.IsCritical);

            var lockDevice = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);
            if (lockDevice != null)
            {
                availableCachedFirmwares = FirmwareHelpers.FilterLockCompliantFirmwares(availableCachedFirmwares, lockDevice);
                Logger.Info(DEBUG_TAG, $"Got {availableCachedFirmwares.Count} critical firmwares for lock {lockDevice.SerialNumber} Current version: {lockDevice.SoftwareVersion}");

                SoftwareVersion highestValidVersion = null;
                foreach (var firmware in availableCachedFirmwares)
                {
                    var current = firmware.ExtractFirmwareVersion();
                    if (current.IsHigher(lockDevice.SoftwareVersion) && (highestValidVersion == null || current.IsHigher(highestValidVersion)))
                    {
                        response.FirmwareFile = firmware;
                        highestValidVersion = current;
                    }
                }
            }

            return response;
        }
    }
}
