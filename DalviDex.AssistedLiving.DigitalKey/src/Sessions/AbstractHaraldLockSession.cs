/*
 * Base for sessions that talk to a HaraldLock. The constructor builds a HaraldLockCommunicator
 * from the given transport and settings, then passes it with the lock id up the lock-session
 * chain, which handles connect, disconnect and cleanup. It also keeps the server connection and
 * the connection status manager for subclasses to use.
 */
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;
using SharedCore.Sessions.Transports;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal abstract class AbstractHaraldLockSession : AbstractLockCommunicatorSession<HaraldLockCommunicator, HaraldLockProtocol>
    {
        protected readonly IConnectionStatusManager connectionStatusManager;
        protected readonly ServerConnection serverConnection;
        private readonly string DEBUG_TAG = "AbstractHaraldLockSession";

        internal AbstractHaraldLockSession(AbstractSessionTransport transport, string lockId, ISettingsManager settings, IAnalytics analytics, ModelManager model, ServerConnection server, IConnectionStatusManager connectionStatus, INativeImplementations native)
            : base(new HaraldLockCommunicator(transport, settings), lockId, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");
            // These fields are assigned after the base constructor has run, so they are still null
            // during any base-class construction code.
            connectionStatusManager = connectionStatus;
            serverConnection = server;
        }
    }
}
