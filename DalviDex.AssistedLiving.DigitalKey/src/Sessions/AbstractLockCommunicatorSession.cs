/*
 * Adds lock-specific behaviour on top of the object-bound communicator session. The object type is
 * fixed to Lock, and setup progress and failure are reported with lock-connection texts. Extracted
 * lock properties are forwarded to subscribers. Subclasses load their lock record by the session's
 * object id through GetLockObject, which turns a missing record into an error.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal abstract class AbstractLockCommunicatorSession<C, P> : AbstractRenritoObjectCommunicatorSession<C, P>
        where C : AbstractCommunicator<P>
        where P : AbstractProtocol
    {
        protected readonly INativeImplementations nativeImplementations;

        public event EventHandler<LockProperties> OnExtractedLockProperties;

        protected AbstractLockCommunicatorSession(C communicator, string lockId, ISettingsManager settings, IAnalytics analytics, ModelManager model, INativeImplementations native)
            : base(communicator, lockId, RenritoObjectType.Lock, settings, analytics, model)
        {
            nativeImplementations = native;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Cleared after the base Dispose, which the base Cleanup calls, so property handlers
            // are dropped once a session has cleaned up.
            OnExtractedLockProperties = null;
        }

        /// <summary>
        /// Notify anyone interested...
        /// </summary>
        /// <param name="lockProperties"></param>
        protected virtual void ExtractedLockProperties(LockProperties lockProperties)
        {
            // Does nothing when there are no subscribers.
            if (OnExtractedLockProperties != null)
            {
                OnExtractedLockProperties(this, lockProperties);
            }
        }

        protected override async Task<bool> Cleanup(SessionCleanupBehaviour behaviour = SessionCleanupBehaviour.Gracefully)
        {
            return await base.Cleanup(behaviour);
        }

        protected async Task<Lock> GetLockObject()
        {
            Lock lck = await modelManager.GetLockByObjectId(RenritoObjectId);
            if (lck == null)
            {
                // A null lookup result becomes a MissingLock error, so callers never receive a
                // null lock.
                throw new DigitalKeyException(DigitalKeyErrorCode.MissingLock);
            }
            return lck;
        }

        internal override void SetSettingsUpStatus(bool isRetry, int nbrOfAttemptsLeft)
        {
            // Run's first call passes isRetry false and shows the connecting text, while retries
            // show the connecting-again text. The attempt count is not used in the message.
            // Passing true lets listeners offer cancel while connecting.
            string message = (!isRetry ? SharedResources.Resources.SharedResource.TextConnectingToLock : SharedResources.Resources.SharedResource.TextConnectingAgain);
            UpdateSessionStatus(message, true);
        }

        internal override void SetSetupFailedStatus()
        {
            // The failure status is sent with cancel support off.
            UpdateSessionStatus(SharedResources.Resources.SharedResource.TextFailedToConnect, false);
        }
    }
}
