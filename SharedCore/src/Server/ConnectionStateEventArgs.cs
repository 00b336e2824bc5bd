/*
 * Event data holding whether the device has internet access after a connectivity change, fixed at
 * construction.
 */
using System;

namespace SharedCore.Server
{
    public class ConnectionStateEventArgs : EventArgs
    {
        public ConnectionStateEventArgs(bool hasInternetConnection)
        {
            HasInternetConnection = hasInternetConnection;
        }

        public bool HasInternetConnection { get; }
    }
}
