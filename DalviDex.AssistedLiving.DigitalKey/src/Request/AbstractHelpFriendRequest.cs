using System.Threading.Tasks;
using SharedCore.Sessions;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
	/// <summary>
	/// The base class for the HelpFriend request.
	/// </summary>
	public abstract class AbstractHelpFriendRequest : AbstractPeerSessionRequest<HelpFriendResponse>
	{
		/// <summary>
		/// HelpFriend session associated with this request.
		/// </summary>
		internal HelpFriendPeerSession Session { get; set; }


		/// <summary>
		/// Create an instance of the HelpFriendRequest class.
		/// </summary>
		public AbstractHelpFriendRequest() : base()
		{
			// Help-friend sessions default to Bluetooth LE; a subclass can change TransportType
			// after this runs.
			TransportType = SessionTransportType.BluetoothLE;
		}

		internal override AbstractPeerSession CreatePeerSession(AbstractSessionTransport transport)
		{
			// Keeping the session lets CreateResponse read the remote device details afterwards.
			Session = new HelpFriendPeerSession(transport, Core.Settings, Core.Analytics);
			return Session;
		}

		protected async override Task<HelpFriendResponse> CreateResponse()
		{
			var response = await base.CreateResponse();

			// Session may be null if no peer session was created, leaving the remote address and
			// name null.
			response.RemoteDeviceAddress = Session?.RemoteDeviceAddress;
			response.RemoteDeviceName = Session?.RemoteDeviceName;
			return response;
		}
	}
}
