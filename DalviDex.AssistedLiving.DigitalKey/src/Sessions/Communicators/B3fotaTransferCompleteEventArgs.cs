/*
 * Event data for a finished transfer, carrying a sync id, a B3fotaTransferCompleteResult and an
 * integer message.
 */
using System;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal class B3fotaTransferCompleteEventArgs : EventArgs
    {
        public int SyncId { get; set; }
        public B3fotaTransferCompleteResult Result { get; set; }
        public int Message { get; set; }
    }
}
