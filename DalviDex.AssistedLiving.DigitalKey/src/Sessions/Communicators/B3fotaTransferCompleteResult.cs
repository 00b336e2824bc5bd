/*
 * Results of a B3fota transfer-complete step; OK is 0 and the three errors are 1 to 3.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal enum B3fotaTransferCompleteResult
    {
        OK = 0,
        CRC_ERROR = 1,
        INVALID_LENGTH = 2,
        FILE_ERROR = 3
    }
}
