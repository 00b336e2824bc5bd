/*
 * Peer message kinds: REQUEST is 0, RESPONSE 1 and EVENT 2.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum PeerProtocolType
    {
        REQUEST,
        RESPONSE,
        EVENT
    }
}
