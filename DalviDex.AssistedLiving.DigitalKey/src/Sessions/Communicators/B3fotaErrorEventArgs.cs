/*
 * Event data for an error, carrying a sync id, a B3fotaErrorCode and the related exception.
 */
using System;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal class B3fotaErrorEventArgs : EventArgs
    {
        public int SyncId { get; set; }
        public B3fotaErrorCode ErrorCode { get; set; }
        public Exception Exception { get; set; }
    }
}
