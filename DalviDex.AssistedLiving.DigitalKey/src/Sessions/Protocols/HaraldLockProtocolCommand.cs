/*
 * Harald PDU codes with explicit one-byte values from 0x11 to 0x80. Declaration order is not
 * numeric order, so only the assigned values matter; 0x42 to 0x49 run consecutively.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum HaraldLockProtocolCommand
    {
        PDU_ACK = 0x80,
        PDU_LOGIN = 0x19,
        PDU_READ_MEM = 0x37,
        PDU_WRITE_MEM = 0x36,
        PDU_NACK = 0x7F,
        PDU_SW_VERSION = 0x11,
        PDU_SET_TIME = 0x1D,
        PDU_GET_PARAMETER = 0x2F,
        PDU_HEARTBEAT = 0x42,
        PDU_KEYLIST_COMMIT = 0x43,
        PDU_LOGOUT = 0x44,
        PDU_BOOTLOADER = 0x45,
        PDU_CONTROL_LOCK_DELAYED = 0x46,
        PDU_PASSTHRU_OFFLINE_REQ = 0x47,
        PDU_PASSTHRU_CHAL = 0x48,
        PDU_PASSTHRU_RESP = 0x49
    }
}
