/*
 * Provides a protocol with no transport whose operations complete immediately with true. Setup and
 * Cleanup log a debug line first. Setup, Initialize, Lock and Unlock accept their arguments
 * without sending or storing them.
 */
using System.Threading.Tasks;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal class AugustLockProtocol : AbstractProtocol
    {
        #region Constants

        private const string DEBUG_TAG = "AugustLockProtocol";

        private const int TBD = 5;

        #endregion Constants

        #region Constructors

        public AugustLockProtocol()
        {
            Logger.Debug(DEBUG_TAG, "Creating");
        }

        #endregion Constructors

        #region Methods

        public override void Dispose()
        {
            Logger.Debug(DEBUG_TAG, "Disposing");
            base.Dispose();
        }

        internal override Task<bool> Setup(System.TimeSpan timeout)
        {
            Logger.Debug(DEBUG_TAG, "Setting up");

            return Task.FromResult(true);
        }

        /// <summary>
        /// Unlike the base Cleanup, this override does not call Dispose, so OnDisconnected
        /// subscribers stay attached until Dispose is called directly.
        /// </summary>
        internal override Task<bool> Cleanup(bool forced)
        {
            Logger.Debug(DEBUG_TAG, "Cleaning up (forced = " + forced + ")");
            return Task.FromResult(true);
        }

        /// <summary>
        /// The access token and API key are neither stored nor sent, and the task result is always
        /// true.
        /// </summary>
        internal Task<bool> Initialize(string accessToken, string apiKey)
        {
            return Task.FromResult(true);
        }

        internal Task<bool> Lock(string identifier)
        {
            return Task.FromResult(true);
        }

        internal Task<bool> Unlock(string identifier)
        {
            return Task.FromResult(true);
        }

        #endregion Methods
    }
}
