/*
 * Sends a factory-reset command to a lock once the base session has authenticated, after showing
 * an in-progress status text. The pre- and post-authentication steps complete immediately. The
 * constructor sets SkipLogout to true and stores the client id list passed in.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Logging;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedResources.Resources;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal class TyraLockFactoryResetSession : AbstractAuthenticatedTyraLockSession
    {
        #region Members

        private readonly string DEBUG_TAG = "TyraLockReferenceDriveSession";
        /// <summary>
        /// The empty-list initializer is replaced by the constructor argument, so this holds
        /// whatever the caller passed, null included.
        /// </summary>
        private readonly List<string> ClientId = new List<string>();

        #endregion Members

        #region Constructors

        internal TyraLockFactoryResetSession(SharedCore.Sessions.Transports.AbstractSessionTransport transport, List<string> clientId, string lockId, IAssistedLivingAuthorization authorization, SharedCore.Settings.ISettingsManager settings, SharedCore.Analytics.IAnalytics analytics, ModelManager model, SharedCore.Device.INativeImplementations native)
            : base(transport, lockId, authorization, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");

            ClientId = clientId;
            SkipLogout = true;
        }

        #endregion Constructors

        #region Session implementation

        protected override Task ExecutePreAuthenticatedSession()
        {
            return Task.CompletedTask;
        }

        protected override async Task ExecuteAuthenticatedSession()
        {
            // The status text is set before the command, so it is shown while FactoryReset is
            // awaited. Any exception from FactoryReset propagates out of the authenticated step.
            UpdateSessionStatus(SharedResource.TextFactoryResetInProgress, false);

            await Communicator.FactoryReset();
        }

        protected override Task ExecutePostAuthenticatedSession()
        {
            return Task.CompletedTask;
        }

        #endregion Session implementation
    }
}
