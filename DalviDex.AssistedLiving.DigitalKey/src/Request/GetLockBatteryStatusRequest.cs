/*
 * Refreshes one lock's battery status from the server into the local model. It then answers with
 * the status stored on the lock, so the response shows what the model kept rather than the raw
 * server value.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Fetches a lock's battery status from the server and stores it on the lock. When the server
    /// gives no answer, the status last stored on the lock is returned.
    /// </summary>
    public class GetLockBatteryStatusRequest : AbstractLoggedInRequest<GetLockBatteryStatusResponse, IDigitalKeySupportedCore>
    {
        public string LockId { get; set; } = string.Empty;

        protected override async Task<GetLockBatteryStatusResponse> ProcessRequest()
        {
            var response = new GetLockBatteryStatusResponse();

            var result = await Core.DigitalKeyManager.Server.GetBatteryStatus(LockId);
            if (result != null)
            {
                // The critical-battery delay setting goes to the model together with the server's
                // critical-since time for this lock.
                var criticalBatteryDenyLockCommunicationDelay = Core.Settings.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay);
                await Core.DigitalKeyManager.Model.UpdateLockBatteryStatus(LockId, (BatteryStatus)result.BatteryStatus, result.BatteryCriticalSince, criticalBatteryDenyLockCommunicationDelay);
            }

            // The lock is read after the update, so its stored status is used when it exists. The
            // server's value fills the response only when the lock is not found locally. With
            // neither, Battery keeps its default.
            var lockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);
            if (lockObject != null)
            {
                response.Battery = lockObject.LastKnownBatteryStatus;
            }
            else if (result != null)
            {
                response.Battery = (BatteryStatus)result.BatteryStatus;
            }

            return response;
        }
    }
}
