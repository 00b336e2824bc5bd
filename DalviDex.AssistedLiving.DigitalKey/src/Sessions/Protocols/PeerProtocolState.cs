/*
 * Peer request states, from IDLE 0 to REQUEST_TIMEOUT 4.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum PeerProtocolState
    {
        IDLE,
        REQUEST_PENDING,
        REQUEST_SUCCSESSFUL,
        REQUEST_FAILED,
        REQUEST_TIMEOUT
    }
}
