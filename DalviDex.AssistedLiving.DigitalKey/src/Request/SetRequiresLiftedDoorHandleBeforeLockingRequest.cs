/*
 * Records whether a lock needs its door handle lifted before locking. ProcessRequest first
 * requires a live server connection, then submits a lock report to the server, and only if the
 * server accepts it updates and stores the lock in the local model.
 */
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Server;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Used to set if a lock requires the door handle to be lifted before locking
    /// </summary>
    public class SetRequiresLiftedDoorHandleBeforeLockingRequest : AbstractLoggedInRequest<SetRequiresLiftedDoorHandleBeforeLockingResponse, IDigitalKeySupportedCore>
    {
        /// <summary>
        /// The ID of the lock to report information to
        /// </summary>
        public string LockId { get; set; } = string.Empty;

        /// <summary>
        /// Does the lock require the door handle to be lifted before locking
        /// </summary>
        public bool RequiresLiftedDoorHandleBeforeLocking { get; set; }

        protected override async Task<SetRequiresLiftedDoorHandleBeforeLockingResponse> ProcessRequest()
        {
            // Checks the server connection before anything else, so no report is attempted while
            // offline.
            ServerConnectionState connectionStatus = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);
            if (connectionStatus != ServerConnectionState.Connected)
            {
                // Any state other than Connected throws here instead of returning a response with
                // Success set to false.
                throw new SharedCoreException(SharedCoreErrorCode.ConnectionFailed);
            }

            // The report carries only the lock ID and the flag, with an empty location ID and an
            // empty client collection; the returned bool decides the rest of the method.
            bool reportLiftDoorHandleBeforeLockingSuccess = await Core.DigitalKeyManager.Server.SubmitLockReport(new RequiresLiftedDoorHandleBeforeLockingLockReport
            {
                RequiresLiftedDoorHandleBeforeLocking = RequiresLiftedDoorHandleBeforeLocking,
                LockId = LockId,
                LocationId = string.Empty
            }, new LockReportClientCollection());

            // Store the value locally...
            if (reportLiftDoorHandleBeforeLockingSuccess)
            {
                // The local copy is changed only after the server accepts the report, so the
                // stored lock never holds a value the server rejected.
                Lock currentLockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);

                // A lock missing from the local model is skipped without error, and Success still
                // reflects the server report.
                if (currentLockObject != null)
                {
                    currentLockObject.RequiresLiftedDoorHandleBeforeLocking = RequiresLiftedDoorHandleBeforeLocking;

                    await Core.DigitalKeyManager.Model.StoreLock(currentLockObject);
                }
            }

            // Success mirrors the server result alone; false means nothing was stored locally.
            return new SetRequiresLiftedDoorHandleBeforeLockingResponse
            {
                Success = reportLiftDoorHandleBeforeLockingSuccess
            };
        }
    }
}
