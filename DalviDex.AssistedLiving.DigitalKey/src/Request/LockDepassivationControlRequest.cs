/*
 * Runs a lock or unlock as a battery depassivation for a lock and turns the outcome into a
 * LockControlResponse. VerifyPreconditions rejects locks with battery-resistor support and, for
 * medicine cabinets, users without a group mapping. CreateLockSession then builds a Tyra
 * depassivation session whose event handlers write continueDepassivation and customBatteryStatus.
 * CreateResponse copies those two fields onto the base response, so they hold whatever the session
 * last reported. If session creation fails, CreateSessionFailedReport queues a
 * communication-failure report instead.
 */
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Sessions.Transports;
using System;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Class to instruct a Lock to be Locked or Unlocked. It will set the battery-check to depassivating, so that no battery-status is returned.
    /// Furthermore, this request might return a response to the caller with 'AskForDepassivation', which indicates that the lock supports battery-test
    /// </summary>
    public class LockDepassivationControlRequest : AbstractLockSingleSessionRequest<LockControlResponse>
    {
        const string DEBUG_TAG = "LockDepassivationControlRequest";

        /// <summary>
        /// Unknown is the "nothing reported" value; CreateResponse overrides the base battery
        /// status only when this has moved off Unknown.
        /// </summary>
        private BatteryStatus customBatteryStatus = BatteryStatus.Unknown; // Used for depass request only, detecting status behind 'isDepassivating-battery-status'

        public LockDepassivationControlRequest() : base()
        {
        }

        /// <summary>
        /// Type of Control - Lock/Unlock
        /// </summary>
        public LockControlRequestType Type { get; set; }

        /// <summary>
        /// Raised with this request as sender, not the session, so subscribers never see the
        /// session object.
        /// </summary>
        public System.EventHandler<DepassivationProgressEventArgs> OnDepassivationProgress;
        /// <summary>
        /// Stays false unless the session reports otherwise; it becomes AskForDepassivation on the
        /// response.
        /// </summary>
        private bool continueDepassivation;

        internal override Task<AbstractSession> CreateLockSession(AbstractSessionTransport transport, Model.Lock lockObject)
        {
            // Only Tyra locks get a session; Harald is refused as legacy hardware and any other
            // protocol as unsupported.
            switch (lockObject.Protocol)
            {
                case Model.LockProtocolType.Harald:
                    throw new SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.LegacyHardwareNotSupported);

                case Model.LockProtocolType.Tyra:
                    TyraLockControlType controlType;
                    // Only Lock and Unlock map to a Tyra control type; any other Type value throws
                    // before a session is built.
                    switch (Type)
                    {
                        case LockControlRequestType.Lock:
                            controlType = TyraLockControlType.Lock;
                            break;
                        case LockControlRequestType.Unlock:
                            controlType = TyraLockControlType.Unlock;
                            break;
                        default:
                            throw new DigitalKeyException(DigitalKeyErrorCode.Unknown, $"Unsupported Tyra lock depassivation type; {Type}");
                    }

                    var session = new TyraLockDepassivationSession(transport,
                                ClientIds, lockObject.ObjectId, controlType, Core.AssistedLivingManager.Authorization,
                                Core.Settings, Core.Analytics, Core.DigitalKeyManager.Model, Core.NativeImplementations);

                    // These handlers capture this request, so the session's progress, continue
                    // flag and battery status land in this instance's fields.
                    session.OnDepassivationProgress += (sender, e) => OnDepassivationProgress?.Invoke(this, e);
                    session.OnContinueDepassivation += (sender, e) => continueDepassivation = e;
                    session.OnCustomBatteryStatus += (sender, status) => customBatteryStatus = status;

                    return Task.FromResult<AbstractSession>(session);

                default:
                    throw new SharedCoreException(SharedCoreErrorCode.ValueNotSupported, "Unsupported Lock protocol: " + lockObject.Protocol.ToString());
            }
        }

        internal override void CreateSessionFailedReport(Exception exception)
        {
            // The as-cast gives null for any other exception type, so the report then falls back
            // to Unknown and NONE codes.
            var digitalKeyException = exception as DigitalKeyException;

            Logger.Debug(DEBUG_TAG, "Adding comm-fail report for submission to backend 'later'");
            // LocationId is filled only when the object holder is a location; cabinet and client
            // holders send an empty string.
            var submitReport = new CreateLockReportRequest(new CommunicationFailedLockReport()
            {
                ErrorCode = digitalKeyException != null ? digitalKeyException.ErrorCode : (int)DigitalKeyErrorCode.Unknown,
                MinorErrorCode = digitalKeyException != null ? digitalKeyException.MinorErrorCode : DigitalKeyMinorErrorCode.NONE,
                LockId = LockId,
                LocationId = this.TypeOfObjectHolder == RenritoObjectHolderType.Location ? ObjectHolderId : string.Empty
            }, ClientIds.ToArray())
            {
                Token = Token,
                ImmediateSync = false
            };
            submitReport.SetExecutingCore(Core);
            // Process is handed to ForgetOrThrow rather than awaited, so this method returns
            // without waiting for the report.
            submitReport.Process().ForgetOrThrow(nameof(CreateSessionFailedReport));
        }

        protected override async Task<LockControlResponse> CreateResponse()
        {
            Logger.Info(DEBUG_TAG, "Creating lock-depass response");
            var baseResponse = await base.CreateResponse();

            // Copied unconditionally, so it is false when the session never raised
            // OnContinueDepassivation.
            baseResponse.AskForDepassivation = continueDepassivation;

            // Both conditions must hold: with the display setting off, or with no custom status
            // seen, the base response's battery status is kept.
            if (Core.Settings.GetCoreSetting<bool>(Settings.DigitalKeySettingTypes.DisplayLockBatteryStatus) &&
                customBatteryStatus != BatteryStatus.Unknown)
                baseResponse.BatteryStatus = customBatteryStatus;

            Logger.Info(DEBUG_TAG, "Lock Control Completed");
            return baseResponse;
        }

        protected override async Task VerifyPreconditions()
        {
            var lockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);
            // The == true comparison lets a lock that is not found pass this check instead of
            // throwing.
            if (lockObject?.BatteryResistorSupported == true)
                throw new SharedCoreException(SharedCoreErrorCode.LegacyHardwareNotSupported);

            // if group Medicine-cabinet ask for permission
            if (TypeOfObjectHolder == RenritoObjectHolderType.MedicineCabinet)
            {
                var groupsForCurrentUser = await Core.AssistedLivingManager.Model.GetGroupsForResource(Core.AssistedLivingManager.Authorization.CurrentUserId);
                // Checks whether any of the current user's group ids maps to ObjectHolderId, which
                // is the cabinet id set through MedicineCabineteId.
                var hasMappingToMedicineCabinetLockGroup = await Core.DigitalKeyManager.Model.HasGroupMedicineCabinetMapping(groupsForCurrentUser.Select(g => g.ObjectId).ToList(), ObjectHolderId);
                if (!hasMappingToMedicineCabinetLockGroup)
                    throw new DigitalKeyException(DigitalKeyErrorCode.LockOperationPermissionMissing);
            }

            // The base checks run only after these local checks pass, so these errors are reported
            // first.
            await base.VerifyPreconditions();
        }
    }
}
