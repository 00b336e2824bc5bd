/*
 * Runs a factory reset on a lock over a single session. CreateLockSession builds the session that
 * matches the lock's protocol, and only Tyra locks get one: Harald and any other protocol end in a
 * SharedCoreException. CreateSessionFailedReport turns a failure into a communication-failed
 * report that is submitted in the background. CreateResponse logs and then defers to the base.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Sessions.Transports;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Class to instruct a Lock to be Factory-resetted
    /// </summary>
    public class LockFactoryResetRequest : AbstractLockSingleSessionRequest<LockFactoryResetResponse>
    {
        const string DEBUG_TAG = "LockFactoryResetRequest";

        public LockFactoryResetRequest() : base()
        {
        }

        internal override Task<AbstractSession> CreateLockSession(AbstractSessionTransport transport, Model.Lock lockObject)
        {
            AbstractSession session;
            switch (lockObject.Protocol)
            {
                // Harald locks cannot be factory-reset.
                case Model.LockProtocolType.Harald:
                    throw new SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.LegacyHardwareNotSupported);

                case Model.LockProtocolType.Tyra:
                    // The Tyra session receives the request's client ids and the lock's object id,
                    // along with the core's authorization, settings, analytics, model and native
                    // services.
                    session = new TyraLockFactoryResetSession(transport,
                                    ClientIds, lockObject.ObjectId, Core.AssistedLivingManager.Authorization,
                                    Core.Settings, Core.Analytics, Core.DigitalKeyManager.Model, Core.NativeImplementations);
                    break;

                default:
                    throw new SharedCoreException(SharedCoreErrorCode.ValueNotSupported, "Unsupported Lock protocol: " + lockObject.Protocol.ToString());
            }
            // No async work is done, so the session is wrapped in a completed task.
            return Task.FromResult(session);
        }

        /// <summary>
        /// Builds a communication-failed report and submits it without waiting. An exception that
        /// is not a DigitalKeyException still gets a report, carrying the Unknown error code and no
        /// minor code.
        /// </summary>
        internal override void CreateSessionFailedReport(Exception exception)
        {
            var digitalKeyException = exception as DigitalKeyException;

            // Lock doesn't want command and hence not send errorcode
            if (digitalKeyException?.GetEnumErrorCode() == DigitalKeyErrorCode.BluetoothCommandNotSupported ||
                digitalKeyException?.GetEnumErrorCode() == DigitalKeyErrorCode.BluetoothInvalidCommand)
            {
                Logger.Info(DEBUG_TAG, "No Error-report for Invalid command, since that is a valid response for this Command ie. lock might not be up-to-date");
                return;
            }

            Logger.Debug(DEBUG_TAG, "Adding comm-fail report for submission to backend 'later'");
            // LocationId is filled only when the request's object holder is a location; otherwise
            // it stays empty. The report is addressed to the same client ids as the reset, reuses
            // its token, and has ImmediateSync switched off.
            var submitReport = new CreateLockReportRequest(new CommunicationFailedLockReport()
            {
                ErrorCode = digitalKeyException != null ? digitalKeyException.ErrorCode : (int)DigitalKeyErrorCode.Unknown,
                MinorErrorCode = digitalKeyException != null ? digitalKeyException.MinorErrorCode : DigitalKeyMinorErrorCode.NONE,
                LockId = LockId,
                LocationId = this.TypeOfObjectHolder == DalviDex.AssistedLiving.Model.RenritoObjectHolderType.Location ? ObjectHolderId : string.Empty
            }, ClientIds.ToArray())
            {
                Token = Token,
                ImmediateSync = false
            };
            // The core is set before Process is called, so the report runs against the same core
            // as the reset request.
            submitReport.SetExecutingCore(Core);
            // Not awaited; the report is processed in the background after this method returns.
            submitReport.Process().ForgetOrThrow(nameof(CreateSessionFailedReport));
        }

        /// <summary>
        /// Adds only a log line before the base builds the response.
        /// </summary>
        protected override async Task<LockFactoryResetResponse> CreateResponse()
        {
            Logger.Info(DEBUG_TAG, "Creating lock-param response");
            return await base.CreateResponse();
        }
    }
}
