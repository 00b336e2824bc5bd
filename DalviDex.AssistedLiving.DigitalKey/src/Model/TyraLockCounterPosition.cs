/*
 * Byte offsets within a counter record. A version byte sits at 0, then eight counters start two
 * apart, from 1 up to 15, so each counter spans two bytes if the fields are contiguous.
 */
using System;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal struct TyraLockCounterPosition
    {
        internal const int Version = 0;
        internal const int UnlockCounter = 1;
        internal const int LockCounter = 3;
        internal const int StartCounter = 5;
        internal const int WatchdogCounter = 7;
        internal const int BLEConnectionCounter = 9;
        internal const int BTConnectionCounter = 11;
        internal const int KnockWakeupCounter = 13;
        internal const int BatteryMeasureCounter = 15;
    }
}
