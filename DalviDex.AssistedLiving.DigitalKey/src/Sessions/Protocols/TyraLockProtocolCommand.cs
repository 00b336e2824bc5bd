/*
 * Tyra command codes with explicit values, clustered in ranges: 0x1–0x3, 0x10–0x2C, 0x30–0x34,
 * 0x40–0x45, then 0x60, 0x70 and 0x71–0x75. Gaps between the ranges are unassigned, and casting
 * such a number yields an unnamed value.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum TyraLockProtocolCommand
    {
        CMD_LOGIN = 0x1,
        CMD_BLOCKLIST_TIMESTAMP = 0x2,
        CMD_CREATE_BLOCKLIST = 0x3,
        CMD_AUTHENTICATE = 0x10,
        CMD_GET_DURATION_TIMER = 0x11,
        CMD_CONTROL_LOCK = 0x20,
        CMD_SET_PARAMETERS = 0x21,
        CMD_GET_PARAMETERS = 0x22,
        CMD_GET_LOG = 0x23,
        CMD_BOOTLOAD = 0x24,
        CMD_LOGOUT = 0x25,
        CMD_GET_TS_SERVER = 0x26,
        CMD_LOCK_DURATION_COUNT = 0x27,
        CMD_GET_BLOCKLIST = 0x28,
        CMD_REGISTRATION = 0x29,
        CMD_GET_LOCK_DATA = 0x2A,
        CMD_GET_COUNTERS = 0x2B,
        CMD_GET_PROPERTIES = 0x2C,
        CMD_GET_PRODUCTION_DATA = 0x30,
        CMD_PRODUCTION_TEST = 0x31,
        CMD_GET_BT2_ADDR = 0x32,
        /// <summary>
        /// CMD_BOOTLOAD_BLE (0x33) is a separate code from CMD_BOOTLOAD (0x24).
        /// </summary>
        CMD_BOOTLOAD_BLE = 0x33,
        CMD_SET_SERIAL = 0x34,
        CMD_DO_REFERENCE = 0x40,
        CMD_GET_DEBUG_INFO = 0x41,
        CMD_ENABLE_BUTTON = 0x42,
        CMD_DISABLE_BUTTON = 0x43,
        CMD_FACTORY_RESET = 0x44,
        CMD_GET_BOOTLOADER_VERSION = 0x45,
        CMD_GET_TEST_DATA = 0x60,
        CMD_ERROR = 0x70,
        /// <summary>
        /// The five B3fota commands run consecutively from 0x71 to 0x75, just after CMD_ERROR at
        /// 0x70.
        /// </summary>
        CMD_B3FOTA_START_SYNC = 0x71,
        CMD_B3FOTA_REQUEST_DATA = 0x72,
        CMD_B3FOTA_TRANSFER_COMPLETE = 0x73,
        CMD_B3FOTA_APPLY_FIRMWARE = 0x74,
        CMD_B3FOTA_GET_STORAGE_SIZE = 0x75
    }
}
