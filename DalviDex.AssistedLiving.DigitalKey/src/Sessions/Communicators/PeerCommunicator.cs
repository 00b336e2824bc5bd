using System;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
	/// <summary>
	/// Handles the peer protocol both ways: it answers incoming requests it can serve and sends its
	/// own WHOAMI.
	/// </summary>
	internal class PeerCommunicator : AbstractCommunicator <PeerProtocol>
	{
		private readonly string DEBUG_TAG = "PeerCommunicator";

		public PeerCommunicator(AbstractSessionTransport transport) : base(new PeerProtocol(transport))
		{
			// Hook on to protocol event handler for received request from peer
			Protocol.ReceivedRequest += async (sender, e) =>
			{
				await RecievedRequest(e);
			};
		}

		/// <summary>
		/// Only WHOAMI gets an answer here; any other request keeps the IGNORE status and no reply
		/// is sent.
		/// </summary>
		private async Task RecievedRequest(PeerProtocolReceivedRequestEventArgs e)
		{
			Logger.Debug(DEBUG_TAG, "Recieved request ("+e.Request.ToString()+") from protocol!");

			PeerProtocolStatus status = PeerProtocolStatus.IGNORE;
			byte[] payload = new byte[0];
			switch(e.Request)
            {
				case PeerProtocolRequest.WHOAMI:
					// We have the answer directly at hand (to whomever that is asking us)
					status = PeerProtocolStatus.SUCCESS;
					// The transport's remote address is the peer's address as the other side sees
					// it, sent back as UTF-8 text.
					payload = System.Text.Encoding.UTF8.GetBytes(Protocol.Transport.GetRemoteAddress());	// Our BT ADDR is in fact the remote address from the perspective of the lock; dah...
					break;

				default:
					// Doesn't know (no one has answered yet?); delegate to someone else!
					break;
			
            }

			if (status != PeerProtocolStatus.IGNORE)
			{
				// We have an immediate response (and send it directly!)
				await Task.Run(async () =>
				{
					Logger.Debug(DEBUG_TAG, "Immediate response avaiable -- send it!");
					await Protocol.Respond(e.Request, status, payload);
				});
			}
            else
            {
				// No one has answered this request
				Logger.Debug(DEBUG_TAG, "No response avaiable -- delegate to someone else to answer!!!");
            }
		}

        /// <summary>
        /// Asks the peer for our own address as it sees it, and decodes the reply as UTF-8.
        /// </summary>
        public async Task<string> WhoAmI()
        {
            var whoami = await Protocol.Request(PeerProtocolRequest.WHOAMI);

            return System.Text.Encoding.UTF8.GetString(whoami, 0, whoami.Length);
        }
    }
}
