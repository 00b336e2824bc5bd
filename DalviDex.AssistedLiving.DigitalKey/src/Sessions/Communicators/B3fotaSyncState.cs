/*
 * B3fota sync progress states, with explicit values 0 through 3.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal enum B3fotaSyncState
    {
        NOT_STARTED = 0,
        TRANSFERING = 1,
        TRANSFER_COMPLETE = 2,
        ALREADY_APPLIED = 3
    }
}
