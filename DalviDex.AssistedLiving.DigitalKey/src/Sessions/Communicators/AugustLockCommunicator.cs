/*
 * Wraps an AugustLockProtocol so lock operations go through the shared connect and cleanup
 * lifecycle of AbstractCommunicator. Each method logs and then hands off to the base class or to
 * the protocol. Initialize must receive the credentials, which are logged only in masked form.
 * Lock and Unlock pass the identifier straight through, so their results and failures are whatever
 * the protocol's tasks produce.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
	class AugustLockCommunicator : AbstractCommunicator<AugustLockProtocol>
	{
		readonly string DEBUG_TAG = "AugustLockCommunicator";

		public AugustLockCommunicator() : base(new AugustLockProtocol())
		{
			Logger.Debug(DEBUG_TAG, $"Created");
		}

		internal override Task<bool> Connect(TimeSpan timeout)
		{
			Logger.Debug(DEBUG_TAG, $"Connect");

			return base.Connect(timeout);
		}

		internal override Task<bool> Cleanup(bool forced = false)
		{
			Logger.Debug(DEBUG_TAG, $"Disconnect");

			return base.Cleanup(forced);
		}

		public override Task<bool> AwaitCleanup(TimeSpan timeout)
		{
			return base.AwaitCleanup(timeout);
		}

		public async Task Initialize(string accessToken, string apiKey)
		{
			Logger.Debug(DEBUG_TAG, $"Attempting initialize with accessToken: {accessToken.MaskWithStars()}, API-key: {apiKey.MaskWithStars()}");

			await Protocol.Initialize(accessToken, apiKey);
		}

		public async Task Lock(string identifier)
		{
			Logger.Debug(DEBUG_TAG, $"Attempting lock with identifier: {identifier}");

			await Protocol.Lock(identifier);
		}

		public async Task Unlock(string identifier)
		{
			Logger.Debug(DEBUG_TAG, $"Atempting unlock with identifier: {identifier}");

			await Protocol.Unlock(identifier);
		}
	}
}
