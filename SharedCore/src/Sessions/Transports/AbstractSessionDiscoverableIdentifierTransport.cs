using System;

namespace SharedCore.Sessions.Transports
{
    /// <summary>
    /// A transport that can learn an identifier of its device while connecting (BLE central), so
    /// the next session can find the device by it.
    /// </summary>
    public abstract class AbstractSessionDiscoverableIdentifierTransport : AbstractSessionTransport
    {
        public event EventHandler<string> OnIdentifierHasBeenDiscovered;

        protected void IdentifierHasBeenDiscovered(string identifier)
        {
            OnIdentifierHasBeenDiscovered?.Invoke(this, identifier);
        }
    }
}
