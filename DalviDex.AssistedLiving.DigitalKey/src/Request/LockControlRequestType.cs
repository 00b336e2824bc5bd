using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Arrive and Depart sit beside Lock and Unlock; the session control enums use Leave and start
    /// at 1 instead of 0.
    /// </summary>
    public enum LockControlRequestType
    {
        Lock,
        Unlock,
        Arrive,
        Depart,
        // Names the app pages use, and the unlock-then-lock operation only they use. A battery
        // exercise started from the lock's page begins with a lock drive.
        Arrival = Arrive, Departure = Depart, LOCK = Lock, UNLOCK = Unlock, Start = Lock,
        UNLOCK_AND_LOCK = 4
    }
}
