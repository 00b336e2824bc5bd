/*
 * Builds and runs a Bluetooth peer-to-peer session whose role and transport the caller chooses.
 * VerifyPreconditions rejects the request unless Bluetooth is on, PeerRole is set and
 * TransportType is a concrete type. ProcessRequest then picks an RFCOMM or BLE transport from the
 * role and type pair, lets the subclass wrap it in a session, runs it and returns CreateResponse's
 * result. The session is kept in a field so that IsCancellable and Cancel can reach it while it
 * runs.
 */
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Sessions;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
	public abstract class AbstractPeerSessionRequest<R> : AbstractCoreRequest<R, IDigitalKeySupportedCore> where R : AbstractPeerResponse, new()
	{
		private readonly string DEBUG_TAG = "AbstractPeerSessionRequest";

		/// <summary>
		/// Peer role defines BLE-GATT client/server behavior
		/// BLE-GATT Server: <see cref="BlePeripheralTransport"/>
		/// BLE-GATT Client: <see cref="BleCentralTransport"/>
		/// </summary>
		/// <value>The type of the peer role.</value>
		internal PeerRoleType PeerRole { get; set; } = PeerRoleType.Unknown;

        /// <summary>
        /// A hint for the desirable peer session transport (<see cref="SessionTransportFactory"/>)
        /// </summary>
        /// <value>The type of the transport.</value>
        internal SessionTransportType TransportType { get; set; } = SessionTransportType.Any;

		/// <summary>
		/// Null until ProcessRequest has built the transport and the subclass has returned a
		/// session; a cancel before that only goes through the base request.
		/// </summary>
		AbstractPeerSession Session;

		public override RequestDependency[] GetRequestDependencies()
		{
			return new RequestDependency[] { RequestDependency.Bluetooth };
		}

		protected override async Task VerifyPreconditions()
		{
			// Base checks run first, so their failures take precedence over the Bluetooth, role
			// and transport checks below.
			await base.VerifyPreconditions();

			if (!Core.NativeImplementations.IsBluetoothEnabled())
			{
				throw new SharedCoreException(SharedCoreErrorCode.BluetoothNotEnabled);
			}

			if (PeerRole == PeerRoleType.Unknown)
			{
				throw new SharedCoreException(SharedCoreErrorCode.InvalidArgument, "Peer role not defined");
			}

			// Any is the default but is refused here, because ProcessRequest needs one exact type
			// to choose a transport and to compare against afterwards.
			if(TransportType == SessionTransportType.Any)
			{
				throw new SharedCoreException(SharedCoreErrorCode.InvalidArgument, "No session transport-type defined");
			}
		}

        internal abstract AbstractPeerSession CreatePeerSession(AbstractSessionTransport transport);

		protected override async Task<R> ProcessRequest()
		{
			Logger.Debug(DEBUG_TAG, $"Peer session requested, marking Core as busy (no timer ticks)");

            AbstractSessionTransport transport = null;
			Logger.Debug(DEBUG_TAG, $"Create transport for peer as {PeerRole} with transport preference {TransportType}");
			// Server role maps to an RFCOMM server or a BLE peripheral, and client role to an
			// RFCOMM client or a BLE central; every other combination leaves transport null.
			switch (PeerRole)
			{
				case PeerRoleType.Server:
					switch (TransportType)
					{
						case SessionTransportType.RFcomm:
							transport = Core.DigitalKeyManager.SessionTransportFactory.GetRfcommServerTransport("B1876FD9-05DE-4D0D-A931-605FE11FE8B8", true);
							break;
						case SessionTransportType.Bluetooth:
							transport = Core.DigitalKeyManager.SessionTransportFactory.GetBlePeripheralTransport("B1876FD9-05DE-4D0D-A931-605FE11FE8B8", "D6516F7A-6CBA-4479-9DD6-71AEDAE1F503", null, 0);
							break;
						default:
                            break;
					}
					break;
				case PeerRoleType.Client:
					switch (TransportType)
					{
						case SessionTransportType.RFcomm:
							transport = Core.DigitalKeyManager.SessionTransportFactory.GetRfcommClientTransport("B1876FD9-05DE-4D0D-A931-605FE11FE8B8", null, true, false);
							break;
						case SessionTransportType.Bluetooth:
							transport = Core.DigitalKeyManager.SessionTransportFactory.GetBleCentralTransport("B1876FD9-05DE-4D0D-A931-605FE11FE8B8", "D6516F7A-6CBA-4479-9DD6-71AEDAE1F503", string.Empty, null, null);
							break;
						default:
                            break;
					}
					break;
				    default:
                        break;
			}

			// Reached for any role or transport type that the switch above does not handle,
			// turning the null transport into a lock-transport error.
			if (transport == null)
			{
				throw new DigitalKeyException(DigitalKeyErrorCode.DeviceDontSupportLockTransport);
			}

			// Guards against the factory returning a transport of a different type than the one
			// requested.
			if(transport.TransportType != TransportType)
			{
				throw new SharedCoreException(SharedCoreErrorCode.InvalidArgument, "Created transport type missmatch");
			}

            Session = CreatePeerSession(transport);
            if (Session == null)
			{
				throw new SharedCoreException(DigitalKeyErrorCode.NoServicesAvailable.GetSharedCoreErrorCode(), "No session could be created!");
			}

			// The role is copied onto the session only after creation, so CreatePeerSession
			// implementations cannot rely on it being set.
			Session.PeerRole = PeerRole;

			try
			{
				Logger.Debug(DEBUG_TAG, $"Running session!");
				await Session.Run();
			}
			catch (System.Exception e)
			{
				Logger.Debug(DEBUG_TAG, $"Session failed: {e.Message}");
				// The bare throw keeps the original stack trace; CreateResponse is reached only
				// when Run completes without an exception.
				throw;
			}
			Logger.Debug(DEBUG_TAG, $"Running session completed!");

			return await CreateResponse();
		}

		protected virtual Task<R> CreateResponse()
		{
			return Task.FromResult(new R());
		}

		public override bool IsCancellable()
		{
			// Before a session exists the request counts as cancellable; after that, the session
			// decides.
			return Session == null || Session.IsCancellable();
		}

		public override bool Cancel()
		{
			// The status update and the session cancel happen only when the base request accepted
			// the cancellation.
			if (base.Cancel())
			{
				UpdateStatus(SharedResources.Resources.SharedResource.TextAborting, false);

				Session?.Cancel();
				return true;
			}

			return false;
		}
	}

}
