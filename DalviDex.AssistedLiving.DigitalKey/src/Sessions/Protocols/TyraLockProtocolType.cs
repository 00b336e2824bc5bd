/*
 * Tyra message kinds: REQUEST is 0 and RESPONSE is 1.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum TyraLockProtocolType
    {
        REQUEST,
        RESPONSE
    }
}
