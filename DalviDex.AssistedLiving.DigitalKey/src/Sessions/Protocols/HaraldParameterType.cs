/*
 * Harald parameter identifiers with explicit values from 0x00 through 0x09. There is one value per
 * parameter, consecutive in declaration order, with BATT_STATUS last at 0x09.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum HaraldParameterType
    {
        MOTOR_OPEN_POS = 0x00,
        MOTOR_CLOSE_POS = 0x01,
        LOCK_TYPE = 0x02,
        DOOR_OPEN_TO = 0x03,
        DOOR_CLOSE_DELAY = 0x04,
        OPEN_DOOR_CNT  = 0x05,
        UNIT_START_CNT  = 0x06,
        ACTIVATE_CNT = 0x07,
        DOOR_TYPE = 0x08,
        BATT_STATUS = 0x09}
}
