/*
 * Tyra request states, from IDLE 0 to TIMEOUT 4.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum TyraLockProtocolState
    {
        IDLE,
        PENDING_RESPONSE,
        SUCCESS,
        FAILED,
        TIMEOUT
    }
}
