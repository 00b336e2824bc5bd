/*
 * Runs a single lock session that applies B3fota firmware and then reports how it went.
 * CreateLockSession builds the apply session from the core's authorization, settings, analytics,
 * model and native services, and subscribes to its completion event. When that event fires, the
 * result is tracked in analytics and two lock reports are queued: the firmware-applied status and
 * the applied software version.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class LockB3fotaApplyRequest : AbstractLockSingleSessionRequest<B3FotaResponse>
    {
        private const string DEBUG_TAG = nameof(LockB3fotaApplyRequest);

        public LockB3fotaApplyRequest()
        {
            Logger.Info(DEBUG_TAG, $"Create/construct request");
            // These two flags are set in the constructor, so they hold before any session is
            // created.
            IgnoreScreenLock = true;
            // This class sends its own firmware-applied and version reports from the completion
            // handler.
            GenerateB3FotaSessionEndedLockReport = false;
        }

        internal override Task<AbstractSession> CreateLockSession(AbstractSessionTransport transport, Model.Lock lockObject)
        {
            var session = new TyraB3fotaApplySession(transport, lockObject.ObjectId, Core.AssistedLivingManager.Authorization, Core.Settings, Core.Analytics, Core.DigitalKeyManager.Model, Core.NativeImplementations);

            // The sender is dropped and only the event args reach the virtual handler, so a
            // subclass can override the reaction.
            session.B3fotaApplyCompleted += (sender, e) => OnB3FotaApplyFirmwareComplete(e);

            return Task.FromResult<AbstractSession>(session);
        }

        internal override void CreateSessionFailedReport(Exception exception)
        {
            // A failed session creation is only logged here; no lock report is created.
            Logger.Info(DEBUG_TAG, $"Create session failed report: " + exception);
        }

        protected override async Task<B3FotaResponse> CreateResponse()
        {
            Logger.Info(DEBUG_TAG, $"Creating response");
            return await base.CreateResponse();
        }

        internal virtual void OnB3FotaApplyFirmwareComplete(B3fotaSessionFirmwareAppliedEventArgs e)
        {
            if (e.WasSuccess == true)
            {
                Core.Analytics.TrackEvent("B3Fota Apply Firmware Successfull", new System.Collections.Generic.Dictionary<string, string>() { { "", "" } });
            }
            else
            {
                // The failure event records the numeric-free enum text of e.Result, so the cause
                // of the failure can be told apart.
                Core.Analytics.TrackEvent("B3Fota Apply Firmware Failed", new System.Collections.Generic.Dictionary<string, string>() { { "B3Fota Apply Result", e.Result.ToString() } });
            }

            // Neither report request is awaited; both are started and passed to ForgetOrThrow, so
            // this handler returns without waiting for them.
            new CreateLockReportRequest(new B3FotaFirmwareAppliedLockReport()
            {
                FirmwareAppliedStatus = (int)e.Result,
                SyncId = e.SyncId.ToString(),
                LockId = LockId,
                LocationId = TypeOfObjectHolder == AssistedLiving.Model.RenritoObjectHolderType.Location ? ObjectHolderId : string.Empty
            }, ClientIds.ToArray())
            { Token = Token, ImmediateSync = false }
                .SetExecutingCore(Core)
                .Process()
                .ForgetOrThrow();

            // The version report splits e.AppliedFirmwareVersion into major, minor and revision
            // fields for the same lock and clients.
            new CreateLockReportRequest(new SoftwareVersionLockReport()
            {
                LockId = LockId,
                SoftwareVersionMajor = e.AppliedFirmwareVersion.Major,
                SoftwareVersionMinor = e.AppliedFirmwareVersion.Minor,
                SoftwareVersionRevision = e.AppliedFirmwareVersion.Revision,
                LocationId = TypeOfObjectHolder == AssistedLiving.Model.RenritoObjectHolderType.Location ? ObjectHolderId : string.Empty
            }, ClientIds.ToArray())
            { Token = Token }
                .SetExecutingCore(Core)
                .Process()
                .ForgetOrThrow();
        }
    }
}
