/*
 * Records that a lock's batteries were changed. It resets the stored battery status of the lock to
 * Normal and then files a battery-change report for the given client, without waiting for the
 * report to finish.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using static DalviDex.AssistedLiving.DigitalKey.Settings.DigitalKeySettingTypes;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class BatteryChangeRequest : AbstractLoggedInRequest<BatteryChangeResponse, IDigitalKeySupportedCore>
    {
        public string LockId { get; set; } = string.Empty;
        public string LocationId { get; set; } = string.Empty;
            
        public string ClientId { get; set; } = string.Empty;

        private const string DEBUG_TAG = "BatteryChangeRequest";

        protected override async Task<BatteryChangeResponse> ProcessRequest()
        {
            Logger.Debug(DEBUG_TAG, 
                "Battery change requested; ");

            // LockId is looked up as the lock's object id; an unknown id ends the request before
            // any status is changed.
            var lockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);
            if (lockObject == null)
            {
                throw new DigitalKeyException(DigitalKeyErrorCode.Unknown, "Missing required objects");
            }

            var deniedLockCommunicationTime = Core.Settings.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay);
            // The critical-battery delay setting is passed along with the Normal status; the third
            // argument is left at its default.
            await Core.DigitalKeyManager.Model.UpdateLockBatteryStatus(lockObject.ObjectId, BatteryStatus.Normal, default, deniedLockCommunicationTime);

            var report = new BatteryChangeLockReport
            {
                LockId = LockId,
                LocationId = LocationId
            };

            // The report request reuses this request's token and executing core, and sends
            // ClientId as a one-element array even when it is empty.
            var createReportRequest = new CreateLockReportRequest(report, new[] { ClientId })
            {
                Token = Token
            };

            createReportRequest.SetExecutingCore(Core);

            // The report is started but not awaited, so the response is returned while the report
            // may still be in progress.
            createReportRequest.Process().ForgetOrThrow(nameof(ProcessRequest));

            return new BatteryChangeResponse();
        }
    }
}
