/*
 * Asks the server which locks of the current organization have a battery at
 * BatteryStatusToCheckFor. It writes each one's reported status and critical-since time into the
 * local model. The returned response carries no data; the effect is the update of the stored
 * locks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Asks the server which locks of the current organization have a battery at the given status
    /// and stores that status on them.
    /// </summary>
    public class UpdateLockBatteryStatusRequest : AbstractLoggedInRequest<UpdateLockBatteryStatusResponse, IDigitalKeySupportedCore>
    {
        private const string DEBUG_TAG = "UpdateLockBatteryStatusRequest";

        public BatteryStatus BatteryStatusToCheckFor { get; set; }

        protected override async Task<UpdateLockBatteryStatusResponse> ProcessRequest()
        {
            // Only the current organization is queried. It is wrapped in a one-item list because
            // the server call takes a list.
            var organizations = new List<string> { Core.DigitalKeyManager.Authorization.CurrentOrganizationId };
            var serverLocks = await Core.DigitalKeyManager.Server.GetLocksWithBatteryStatus(organizations, BatteryStatusToCheckFor);
            Logger.Info(DEBUG_TAG, $"{serverLocks.Locks.Count} locks have battery status {BatteryStatusToCheckFor}");

            // The delay setting is read once before the loop, and the same value is passed for
            // every lock.
            var criticalBatteryDenyLockCommunicationDelay = Core.Settings.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay);
            foreach (var serverLock in serverLocks.Locks)
            {
                await Core.DigitalKeyManager.Model.UpdateLockBatteryStatus(serverLock.Id, (BatteryStatus)serverLock.BatteryStatus, serverLock.BatteryCriticalSince, criticalBatteryDenyLockCommunicationDelay);
            }

            return new UpdateLockBatteryStatusResponse();
        }
    }
}
