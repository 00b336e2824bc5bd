/*
 * Base for TyraLock sessions. It builds a TyraLockCommunicator over the given transport and passes
 * it, with the lock id, to the lock communicator session, which handles connect, lock lookup and
 * cleanup. Subclasses add the session's actual work.
 */
using System;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;
using SharedCore.Sessions.Transports;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal abstract class AbstractTyraLockSession : AbstractLockCommunicatorSession<TyraLockCommunicator, TyraLockProtocol>
    {
        private readonly String DEBUG_TAG = "AbstractTyraLockSession";

        internal AbstractTyraLockSession(AbstractSessionTransport transport, string lockId, ISettingsManager settings, IAnalytics analytics, ModelManager model, INativeImplementations native) : base(new TyraLockCommunicator(transport), lockId, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");
        }
    }
}
