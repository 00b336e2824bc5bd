/*
 * Wraps a raw counter byte array read for a lock and decodes the unlock, lock, BLE and BT
 * connection counts from offsets given by TyraLockCounterPosition. ToBase64String returns the raw
 * bytes unchanged as base64.
 */
using System;
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal class LockCounters
    {
        private readonly byte[] countersRaw;

        public LockCounters(byte[] counters, Lock lockObject)
        {
            countersRaw = counters;

            Lock = lockObject;
        }

        public Lock Lock { get; }

        /// <summary>
        /// Each count is decoded from the array every time it is read; nothing is cached, so the
        /// values always follow the array's current bytes.
        /// </summary>
        public short NoOfUnlockings => (short) ByteHelper.ByteArrayToShort(countersRaw, TyraLockCounterPosition.UnlockCounter);

        public short NoOfLockings => (short) ByteHelper.ByteArrayToShort(countersRaw, TyraLockCounterPosition.LockCounter);

        public short BLEConnections => (short) ByteHelper.ByteArrayToShort(countersRaw, TyraLockCounterPosition.BLEConnectionCounter);

        public short BTConnections => (short) ByteHelper.ByteArrayToShort(countersRaw, TyraLockCounterPosition.BTConnectionCounter);

        public string ToBase64String()
        {
            return Convert.ToBase64String(countersRaw);
        }
    }
}
