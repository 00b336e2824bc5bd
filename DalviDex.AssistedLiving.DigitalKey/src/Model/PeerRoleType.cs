/*
 * Internal peer roles: Server is 0, Client is 1 and Unknown is 2.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal enum PeerRoleType
    {
        Server,
        Client,
        Unknown
    }
}
