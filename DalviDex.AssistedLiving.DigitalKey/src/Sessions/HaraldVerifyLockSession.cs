/*
 * Verifies that a lock can be reached. The constructor passes the transport, the lock id and the
 * shared services to the base lock session. Execute then reports success at once, without talking
 * to the lock.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;
using DalviDex.AssistedLiving.Model;
using ModelManager = DalviDex.AssistedLiving.DigitalKey.Model.ModelManager;
using SharedCore.Analytics;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Sessions.Transports;
using SharedResources.Resources;
using DalviDex.AssistedLiving.DigitalKey.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Harald verify lock session.
    /// </summary>
    internal class HaraldVerifyLockSession : AbstractHaraldLockSession
    {
        #region PRIVATE PROPERTIES
        private readonly string DEBUG_TAG = "HaraldVerifyLockSession";
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Only forwards its arguments to the base class; the session keeps no state of its own
        /// apart from its log tag.
        /// </summary>
        internal HaraldVerifyLockSession(AbstractSessionTransport transport, string lockId, ISettingsManager settings, IAnalytics analytics, ModelManager model, ServerConnection server, IConnectionStatusManager connectionStatus, SharedCore.Device.INativeImplementations native): base(transport, lockId, settings, analytics, model, server, connectionStatus, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");
        }
        #endregion

        #region EXECUTE PIPELINE
        /// <summary>
        /// Succeeds as soon as it runs; reaching Execute means connection and setup with the lock
        /// worked.
        /// </summary>
        protected override Task<bool> Execute()
        {
            Logger.Debug(DEBUG_TAG, "Executing!");
            // Finishes synchronously, awaits nothing and sends no command to the lock.
            return Task.FromResult(true);
        }
        #endregion     
    }
}
