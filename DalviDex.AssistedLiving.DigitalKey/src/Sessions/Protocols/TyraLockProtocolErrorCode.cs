/*
 * Tyra error codes, numbered explicitly and consecutively from 0 (CMD_ERROR_NO_ERROR) to 37
 * (CMD_ERROR_FILE_TOO_LARGE). Zero is the only value not named as an error. Casting a number
 * outside 0 to 37 gives an unnamed value, which Enum.IsDefined can detect.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum TyraLockProtocolErrorCode
    {
        CMD_ERROR_NO_ERROR = 0,
        CMD_ERROR_NOT_IMPLEMENTED = 1,
        CMD_ERROR_NOT_SUPPORTED = 2,
        CMD_ERROR_TIMEOUT = 3,
        CMD_ERROR_INVALID_VALUE = 4,
        CMD_ERROR_BUFFER_SIZE = 5,
        CMD_ERROR_OUT_OF_BOUNDS = 6,
        CMD_ERROR_EEPROM_WRITE = 7,
        CMD_ERROR_INVALID_CMD = 8,
        CMD_ERROR_INVALID_CRC = 9,
        CMD_ERROR_NOT_COMPLETE = 10,
        CMD_ERROR_NOT_FOUND = 11,
        CMD_ERROR_I2C_NO_ACK = 12,
        CMD_ERROR_EE_CORRUPT_INPUT = 13,
        CMD_ERROR_ACCESS_NOT_FOUND = 14,
        CMD_ERROR_CHKSUM = 15,
        CMD_ERROR_INVALID_CMD_VERSION = 16,
        CMD_ERROR_EE_WRITE_ERROR = 17,
        CMD_ERROR_LOGIN_ERROR = 18,
        CMD_ERROR_INVALID_PARAM = 19,
        CMD_ERROR_INVALID_PUK_CODE = 20,
        CMD_ERROR_INCORRECT_SEED = 21,
        CMD_ERROR_INVALID_KEY_LENGTH = 22,
        CMD_ERROR_NOT_PADDED = 23,
        CMD_ERROR_NO_KEY = 24,
        CMD_ERROR_LOGG_ERROR = 25,
        /// <summary>
        /// Codes 26 to 28 separate a blocked phone, a blocked user and both being blocked.
        /// </summary>
        CMD_ERROR_BLOCKED_PHONE = 26,
        CMD_ERROR_BLOCKED_USER = 27,
        CMD_ERROR_BLOCKED_PHONE_AND_USER = 28,
        /// <summary>
        /// Codes 29 and 30 report the door state: 29 means unlocked and 30 means locked.
        /// </summary>
        CMD_ERROR_DOOR_UNLOCKED = 29,
        CMD_ERROR_DOOR_LOCKED = 30,
        CMD_ERROR_INCORRECT_SEQUENCEID = 31,
        CMD_ERROR_KEY_EXPIRED = 32,
        CMD_ERROR_NOT_A_VALID_PARAMETER = 33,
        CMD_ERROR_MOTOR_IS_RUNNING = 34,
        CMD_ERROR_BLOCKLIST_TOO_OLD = 35,
        CMD_ERROR_WRONG_CR = 36,
        CMD_ERROR_FILE_TOO_LARGE = 37,
    }
}
