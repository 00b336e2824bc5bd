/*
 * Peer request codes; WHOAMI is the only one defined, fixed at 1.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum PeerProtocolRequest
    {
            WHOAMI = 1
    }
}
