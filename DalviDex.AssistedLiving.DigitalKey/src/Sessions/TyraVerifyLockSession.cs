/*
 * Defines a lock session built on the base session type without the authenticated steps. Its
 * Execute only logs and completes with true. The constructor passes the transport, lock id and
 * services straight to the base class.
 */
using System.Threading.Tasks;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal class TyraVerifyLockSession : AbstractTyraLockSession
    {
        #region Members

        private readonly string DEBUG_TAG = "TyraParameterSession";

        #endregion Members

        #region Constructors

        internal TyraVerifyLockSession(SharedCore.Sessions.Transports.AbstractSessionTransport transport, string lockId, SharedCore.Settings.ISettingsManager settings, SharedCore.Analytics.IAnalytics analytics, Model.ModelManager model, SharedCore.Device.INativeImplementations native)
            : base(transport, lockId, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");
        }

        #endregion Constructors

        #region Session implementation

        /// <summary>
        /// The result is an already completed task holding true, so this method does no
        /// communication with the lock.
        /// </summary>
        protected override Task<bool> Execute()
        {
            Logger.Debug(DEBUG_TAG, "Executing!");

            return Task.FromResult(true);
        }

        #endregion Session implementation
    }
}
