/*
 * Provides a disposable base for session protocols that logs its lifecycle and raises a disconnect
 * event to subscribers. Subclasses call ProtocolDisconnected to notify listeners. Dispose drops
 * all subscribers, so later disconnect notifications reach no one. Cleanup disposes and reports
 * success, and AwaitCleanup reports success at once unless a subclass overrides it.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal class ProtcolDisconnectedEventArgs : EventArgs
    {
        #region Methods

        public ProtcolDisconnectedEventArgs()
        {
        }

        #endregion Methods
    }

    internal abstract class AbstractProtocol : System.IDisposable
    {
        #region Events

        public event EventHandler<ProtcolDisconnectedEventArgs> OnDisconnected;

        #endregion Events

        #region Members

        private readonly string DEBUG_TAG = "AbstractProtocol";

        #endregion Members

        #region Constructors

        protected AbstractProtocol()
        {
            Logger.Debug(DEBUG_TAG, "Creating");
        }

        #endregion Constructors

        #region Methods

        public virtual void Dispose()
        {
            Logger.Debug(DEBUG_TAG, "Disposing");
            // Clearing the event here means that a ProtocolDisconnected call after Dispose invokes
            // nothing.
            OnDisconnected = null;
        }

        protected virtual void ProtocolDisconnected()
        {
            Logger.Debug(DEBUG_TAG, "ProtocolDisconnected");

            OnDisconnected?.Invoke(this, new ProtcolDisconnectedEventArgs());
        }

        internal abstract Task<bool> Setup(TimeSpan timeout);

        internal virtual Task<bool> Cleanup(bool forced)
        {
            // At this level the forced flag is ignored: the protocol is disposed and the task
            // completes synchronously with true.
            Dispose();
            return Task.FromResult(true);
        }

        public virtual Task<bool> AwaitCleanup(TimeSpan timeout)
        {
            return Task.FromResult(true);
        }

        #endregion Methods
    }
}
