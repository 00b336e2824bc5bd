/*
 * Wake-up methods; LongPush shares Push's value 2, and Unknown is 255.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public enum LockWakeUpType
    {
        None,
        Knock,
        Push,
        LongPush = Push,
        Unknown = 255
    }
}
