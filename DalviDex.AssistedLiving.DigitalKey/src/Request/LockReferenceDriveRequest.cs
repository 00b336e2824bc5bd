/*
 * Builds a lock session for a reference-drive request, choosing the session type from the lock's
 * protocol. If the session cannot be created, it queues a communication-failed lock report for
 * later syncing. The class overrides hooks of a single-session lock request base class. It also
 * logs when the response is created.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.Model;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
	public class LockReferenceDriveRequest : AbstractLockSingleSessionRequest<LockReferenceDriveResponse>
	{
		private const string DEBUG_TAG = "LockReferenceDriveRequest";

		/// <summary>
		/// Only the Tyra protocol produces a session. Harald throws NotImplemented, and any other
		/// protocol value throws IllegalArgument naming that protocol. The session is built
		/// synchronously, so it is returned as an already completed task.
		/// </summary>
		internal override Task<AbstractSession> CreateLockSession(SharedCore.Sessions.Transports.AbstractSessionTransport transport, Model.Lock lockObject)
		{
			AbstractSession session;
			switch (lockObject.Protocol)
			{
				case LockProtocolType.Harald:
				{
					throw new SharedCore.Exceptions.SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.NotImplemented);
				}
				case LockProtocolType.Tyra:
				{
					session = new TyraLockReferenceDriveSession(transport, this.ClientIds,  lockObject.ObjectId, this.Core.AssistedLivingManager.Authorization, this.Core.Settings, this.Core.Analytics, this.Core.DigitalKeyManager.Model, this.Core.NativeImplementations);
					break;
				}
				default:
				{
					throw new SharedCore.Exceptions.SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.IllegalArgument, $"Unsupported Lock protocol: {lockObject.Protocol}");
				}
			}

			return Task.FromResult(session);
		}

		internal override void CreateSessionFailedReport(System.Exception exception)
		{
			// The failure may not be a DigitalKeyException. In that case the report falls back to
			// the General error code and the NONE minor code.
			var dkException = exception as DigitalKeyException;
			Logger.Debug(DEBUG_TAG, "Adding comm-fail report for submission to backend 'later'");
			// LocationId is filled only when the object holder is a Location; otherwise it is an
			// empty string.
			var proxy = new CreateLockReportRequest(new Model.Reports.CommunicationFailedLockReport()
			{
				ErrorCode = dkException?.ErrorCode ?? (int)SharedCore.Exceptions.SharedCoreErrorCode.General,
				MinorErrorCode = dkException?.MinorErrorCode ?? DigitalKeyMinorErrorCode.NONE,
				LockId = this.LockId,
				LocationId = this.TypeOfObjectHolder == RenritoObjectHolderType.Location ? this.ObjectHolderId : string.Empty
			}, this.ClientIds.ToArray());
			proxy.Token = this.Token;
			// With ImmediateSync off, the report is meant for later submission rather than an
			// immediate sync.
			proxy.ImmediateSync = false;
			proxy.SetExecutingCore(this.Core);
			// Process is not awaited, so this void method does not wait for the report request to
			// complete.
			proxy.Process().ForgetOrThrow("CreateSessionFailedReport");
		}

        protected override async Task<LockReferenceDriveResponse> CreateResponse()
        {
			Logger.Info(DEBUG_TAG, "Creating lock-param response");
			return await base.CreateResponse();
        }
    }
}
