/*
 * Base for peer-to-peer key sessions. It builds a PeerCommunicator over the given transport and
 * hands it to the communicator session base, which handles connect and cleanup. It also keeps the
 * transport itself for subclasses. The peer role starts as Unknown and can be changed from outside
 * through its public setter.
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
using DalviDex.AssistedLiving.DigitalKey.Exceptions;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// To be subclassed by all key sessions that communicate in a peer 2 peer framework.
    /// </summary>
    internal abstract class AbstractPeerSession : AbstractCommunicatorSession<PeerCommunicator, PeerProtocol>
    {
        protected AbstractSessionTransport Transport { get; private set; }

        /// <summary>
        /// The role of the peer
        /// </summary>
        public PeerRoleType PeerRole { get; set; } = PeerRoleType.Unknown;

        private readonly String DEBUG_TAG = "AbstractPeerSession";

        internal AbstractPeerSession(AbstractSessionTransport transport, ISettingsManager settings, IAnalytics analytics) : base(new PeerCommunicator(transport), settings, analytics)
        {
            Logger.Debug(DEBUG_TAG, "Created!");

            // The transport is stored only after the base constructor has already built the
            // communicator on it.
            Transport = transport;
        }
    }
}
