/*
 * Event data carrying a sync id, an offset and a maximum number of bytes for a data request.
 */
using System;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal class B3fotaRequestDataEventArgs : EventArgs
    {
        public int SyncId { get; set; }
        public int Offset { get; set; }
        public int MaxNbrOfBytes { get; set; }
    }
}
