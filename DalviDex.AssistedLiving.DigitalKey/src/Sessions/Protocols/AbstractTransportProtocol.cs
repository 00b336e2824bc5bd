/*
 * Binds a protocol to a session transport. Incoming transport data goes to the subclass's
 * ReceivedTransportData, and a transport disconnect becomes the protocol's own disconnect event.
 * Setup is delegated entirely to the transport. Cleanup and AwaitCleanup first await the
 * transport's step and then the base step, and return true only when both succeed.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal abstract class AbstractTransportProtocol : AbstractProtocol
    {
        #region Members

        private readonly string DEBUG_TAG = "AbstractTransportProtocol";

        internal AbstractSessionTransport Transport { get; set; }

        #endregion Members

        #region Constructors

        protected AbstractTransportProtocol(AbstractSessionTransport transport)
        {
            Logger.Debug(DEBUG_TAG, "Creating");

            Transport = transport;
            // Both transport events are subscribed during construction, so a null transport throws
            // here before any protocol method can run.
            Transport.OnReceivedTransportData += (sender, e) => ReceivedTransportData(e);
            Transport.OnTransportDisconnected += (sender, e) => ProtocolDisconnected();
        }

        #endregion Constructors

        #region Methods

        internal override Task<bool> Setup(TimeSpan timeout)
        {
            Logger.Debug(DEBUG_TAG, "Setup Transport");

            return Transport.Setup(timeout);
        }

        internal override async Task<bool> Cleanup(bool forced)
        {
            var transportCleanUp = await Transport.Cleanup(forced);
            // The base cleanup disposes this protocol and clears OnDisconnected, so it runs after
            // the transport cleanup. Both steps run even if the transport returns false.
            var superCleanUp = await base.Cleanup(forced);

            return transportCleanUp && superCleanUp;
        }

        public async override Task<bool> AwaitCleanup(TimeSpan timeout)
        {
            Logger.Debug(DEBUG_TAG, "Waiting for Transport CleanUp");

            var transportCleanUp = await Transport.AwaitCleanup(timeout);
            // The base step always yields true, so the overall result is the transport's result.
            var superCleanUp = await base.AwaitCleanup(timeout);

            return transportCleanUp && superCleanUp;
        }

        protected abstract void ReceivedTransportData(byte[] data);

        #endregion Methods
    }
}
