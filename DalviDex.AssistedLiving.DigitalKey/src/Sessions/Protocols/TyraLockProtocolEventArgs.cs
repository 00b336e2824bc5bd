/*
 * Event argument types that carry a received command and its payload, plus a derived type that
 * also carries an error code.
 */
using System;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;


namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal class TyraLockProtocolReceivedRequestEventArgs : EventArgs
    {
        public TyraLockProtocolCommand Command { get; set; }
        /// <summary>
        /// Starts as an empty array, so readers get no null unless a sender assigns one.
        /// </summary>
        public byte[] Payload { get; set; } = new byte[0];
    }

    internal class TyraLockProtocolReceivedAsyncEventArgs : TyraLockProtocolReceivedRequestEventArgs
    {
        public TyraLockProtocolErrorCode ErrorCode { get; set; }
    }
}
