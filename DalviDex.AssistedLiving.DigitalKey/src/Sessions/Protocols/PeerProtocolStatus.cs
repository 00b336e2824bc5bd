/*
 * Peer statuses: SUCCESS is 0, FAILED 1, UNSUPPORTED 2 and IGNORE 0xFF.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum PeerProtocolStatus
    {
        SUCCESS,
        FAILED,
        UNSUPPORTED,
        IGNORE = 0xFF
    }
}
