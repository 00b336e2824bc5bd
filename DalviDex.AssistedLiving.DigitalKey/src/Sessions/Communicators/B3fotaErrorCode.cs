/*
 * B3fota failure codes, fixed explicitly at 0 and 1.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal enum B3fotaErrorCode
    {
        REQUEST_DATA_RESPONSE_FAILED = 0,
		TRANSFER_COMPLETE_ACK_FAILED = 1
    }
}
