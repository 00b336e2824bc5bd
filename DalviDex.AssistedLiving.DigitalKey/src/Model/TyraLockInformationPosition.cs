/*
 * Byte offsets into the lock-information record. The gap to the next offset gives a field's width:
 * BackendTimeStamp spans bytes 8 to 11 because Temperature starts at 12.
 */
using System;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal struct TyraLockInformationPosition
    {
        internal const int Version = 0;
        internal const int BatteryBefore = 1;
        internal const int BatteryAfter = 2;
        internal const int BatteryManual = 3;
        internal const int LockType = 4;
        internal const int DoorType = 5;
        internal const int Distance = 6;
        internal const int PulseCountErrrors = 7;
        internal const int BackendTimeStamp = 8;
        internal const int Temperature = 12;
        internal const int LockCurrentMaxValue = 14;
        /// <summary>
        /// The sync id, firmware offset and firmware length each span four bytes (15, 19, 23), and
        /// the status byte follows at 27.
        /// </summary>
        internal const int B3FotaSyncId = 15;
        internal const int B3FotaFirmwareOffset = 19;
        internal const int B3FotaFirmwareLength = 23;
        internal const int B3FotaStatus = 27;
        internal const int MtrEffect = 28;
        internal const int BattResistance = 32;
        /// <summary>
        /// CRC comes last at 34, after BattResistance's two bytes at 32 and 33, so the checked
        /// fields occupy bytes 0 to 33.
        /// </summary>
        internal const int CRC = 34;
    }
}
