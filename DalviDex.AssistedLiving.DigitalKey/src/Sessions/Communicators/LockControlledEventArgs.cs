/*
 * Event data with two flags: whether lock engine control succeeded, and overall success.
 */
using System;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal class LockControlledEventArgs : EventArgs
    {
        public bool LockEngineControlSuccessfull { get; set; }
        public bool Success { get; set; }
    }
}
