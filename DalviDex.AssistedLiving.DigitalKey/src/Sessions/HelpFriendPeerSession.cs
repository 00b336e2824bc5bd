/*
 * Runs a short peer session between two devices. After the base connects, it records the remote
 * device's address and name. As client it then asks the peer for its own address; as server it
 * waits for the peer to disconnect. Execute returns true in every role, including an undefined
 * one.
 */
using SharedCore.Analytics;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using SharedCore.Settings;
using System;
using DalviDex.AssistedLiving.DigitalKey.Model;
using System.Threading.Tasks;
using SharedResources.Resources;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Help friend peer session.
    /// </summary>
    internal class HelpFriendPeerSession : AbstractPeerSession
    {
        #region PRIVATE PROPERTIES
        private readonly string DEBUG_TAG = "HelpFriendPeerSession";
        #endregion

        #region PROPRIETIES
        /// <summary>
        /// These three are filled only by Execute and remain empty strings until then;
        /// FoundClientDeviceAddress is set only in the client role.
        /// </summary>
        internal String RemoteDeviceAddress { get; set; } = string.Empty;
        internal String RemoteDeviceName { get; set; } = string.Empty;
        internal String FoundClientDeviceAddress { get; set; } = string.Empty;
        #endregion

        #region CONSTRUCTOR
        internal HelpFriendPeerSession(AbstractSessionTransport transport, ISettingsManager settings, IAnalytics analytics) : base(transport, settings, analytics)
        {

            Logger.Debug(DEBUG_TAG, "Created!");

            // Setup is limited to a single attempt lasting up to one minute.
            SetupAttemptTimeout = TimeSpan.FromMinutes(1);
            NbrOfSetupAttempts = 1;
        }
        #endregion

        #region EXECUTE PIPELINE
        protected async override Task<bool> Execute()
        {
            Logger.Debug(DEBUG_TAG, "Executing!");

            /// Remeber Transport-specifics...
            RemoteDeviceAddress = Transport.GetRemoteAddress();
            // Read from the transport at the start of Execute and logged together.
            RemoteDeviceName = Transport.GetRemoteName();
            Logger.Debug(DEBUG_TAG, "Transport's Remote device: " + RemoteDeviceAddress + "(" + RemoteDeviceName + ")");

            switch (PeerRole)
            {
                case PeerRoleType.Client:
                    Logger.Debug(DEBUG_TAG, "As client, let's ask for our address...");
                    // The peer's answer is kept in FoundClientDeviceAddress, the only value this
                    // role adds beyond the transport details.
                    FoundClientDeviceAddress = await Communicator.WhoAmI();
                    Logger.Debug(DEBUG_TAG, "Client address found: " + FoundClientDeviceAddress);
                    break;
                case PeerRoleType.Server:
                    Logger.Debug(DEBUG_TAG, "As server, let's just wait until the communicator is disconnected...");
                    // The server side waits up to 10 seconds for the peer to disconnect; a
                    // timeout is logged but the session still succeeds.
                    var cleanup = await Communicator.AwaitCleanup(TimeSpan.FromSeconds(10));
                    if(!cleanup)
                    {
                        Logger.Warn(DEBUG_TAG, "Timed out waiting for communicator to disconnect!");
                    }
                    break;
                default:
                    // An undefined role only logs a warning; the session still reports success.
                    Logger.Warn(DEBUG_TAG, "Undefined Peer-role -- don't know how to behave...");
                    break;
            }

            return true;
        }
        #endregion

        #region SETUP STATUS
        internal override void SetSettingsUpStatus(bool isRetry, int nbrOfAttemptsLeft)
        {
            // The same waiting text is shown on the first attempt and on a retry, since neither
            // isRetry nor the attempt count is used.
            UpdateSessionStatus(SharedResource.TextWaitingForConnection, true);
        }

        internal override void SetSetupFailedStatus()
        {
            UpdateSessionStatus(SharedResource.TextCouldNotFindAFriend, false);
        }
        #endregion
    }
}
