/*
 * Internal Harald inquiry states, implicitly numbered from IDLE 0 up to INQUIRY_TIMEOUT 4.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum HaraldLockProtocolState
    {
        IDLE,
        INQUIRY_PENDING,
        INQUIRY_SUCCSESSFUL,
        INQUIRY_FAILED,
        INQUIRY_TIMEOUT
    }
}
