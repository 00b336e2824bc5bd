/*
 * Provides the generic communicator base, which owns one protocol, tracks a Connected flag, and
 * raises connected and disconnected events around the protocol's Setup and Cleanup. A disconnect
 * reported by the protocol triggers a non-forced Cleanup on the thread pool. A semaphore
 * serializes cleanups, so the first of several concurrent callers tears the protocol down while
 * later ones see Connected false and return false. A successful cleanup disposes the communicator,
 * which clears both event handlers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
	internal class CommunicatorConnectedEventArgs : EventArgs
	{
	}

	internal class CommunicatorDisconnectedEventArgs : EventArgs
	{
		internal bool Forced { get; set; }
	}

	internal abstract class AbstractCommunicator<P> : IDisposable where P : AbstractProtocol
	{
		private const string DEBUG_TAG = "AbstractCommunicator";

		internal event EventHandler<CommunicatorConnectedEventArgs> OnConnected;
		internal event EventHandler<CommunicatorDisconnectedEventArgs> OnDisconnected;

		internal bool Connected { get; private set; } = false;
		internal P Protocol { get; }

		readonly SemaphoreSlim disconnectMutex = new SemaphoreSlim(1);

		protected AbstractCommunicator(P protocol)
		{
			Logger.Debug(DEBUG_TAG, $"Created with protocol: {protocol}");

			disconnectMutex = new SemaphoreSlim(1);

			Protocol = protocol;

			Protocol.OnDisconnected += Protocol_OnDisconnected;
		}

		private void Protocol_OnDisconnected(object sender, ProtcolDisconnectedEventArgs e)
		{
			// Cleanup awaits the mutex and the protocol, so it is started as a detached task to
			// keep the protocol's event handler from blocking.
			Task.Run(async () =>
			{
				Logger.Debug(DEBUG_TAG, "Protocol was disconnected, lets disconnect communicator");

				await Cleanup(forced: false);
			});
		}

		public virtual void Dispose()
		{
			Logger.Debug(DEBUG_TAG, "Disposed");

			OnConnected = null;
			OnDisconnected = null;
		}

		internal virtual async Task<bool> Connect(TimeSpan timeout)
		{
			// A second Connect while connected returns false without calling Setup again.
			if (Connected)
				return false;

			Logger.Debug(DEBUG_TAG, "Setting up Protocol");

			var success = await Protocol.Setup(timeout);

			if (success)
			{
				Connected = true;

				OnConnected?.Invoke(this, new CommunicatorConnectedEventArgs());

				return true;
			}

			return false;
		}

		internal virtual async Task<bool> Cleanup(bool forced = false)
		{
			await disconnectMutex.WaitAsync();

			try
			{
				if (!Connected)
				{
					disconnectMutex.Release();

					return false;
				}

				Logger.Debug(DEBUG_TAG, "Cleaning up Protocol");

				var success = await Protocol.Cleanup(forced);

				if (success)
				{
					Connected = false;

					// Subscribers receive this event before Dispose clears them.
					OnDisconnected?.Invoke(this, new CommunicatorDisconnectedEventArgs()
					{
						Forced = forced
					});

					Dispose();

					disconnectMutex.Release();

					return true;
				}

				disconnectMutex.Release();

				return false;
			}
			catch
			{
				// Each path out releases the mutex exactly once; this one releases it when the
				// protocol throws, before rethrowing.
				disconnectMutex.Release();

				throw;
			}
		}

		public virtual Task<bool> AwaitCleanup(TimeSpan timeout)
		{
			Logger.Debug(DEBUG_TAG, "Waiting for Protocol to cleanup");

			return Protocol.AwaitCleanup(timeout);
		}
	}
}
