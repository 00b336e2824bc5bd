/*
 * Byte offsets into the parameter record, held as public constants on an internal struct. Most
 * fields are one byte wide, and the next offset shows where a field is wider.
 */
using System;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal struct TyraParameterPositions
    {
        public const int Version = 0;
        public const int LockSmithVersion = 1;
        public const int BrakePWMValue = 2;
        public const int BrakePWMLimit = 3;
        public const int SaveCurves = 4;
        public const int EcoMode = 5;
        public const int MotorCurrentMax = 6;
        public const int MotorCurrentCnt = 7;
        public const int SnappHoldTime = 8;
        /// <summary>
        /// BLEAdvertiseInterval takes bytes 9 and 10, since MicSensitivity starts at 11.
        /// </summary>
        public const int BLEAdvertiseInterval = 9;
        public const int MicSensitivity = 11;
        public const int NumberOfKnocks = 12;
        public const int KnockOnOff = 13;
        public const int BatteryPowered = 14;
        public const int BatteryType = 15;
        public const int BLERange = 16;
        public const int MaxReleasePWM = 17;
        /// <summary>
        /// ReversePulseLength takes bytes 18 and 19, since ReverseBeforeLocking starts at 20.
        /// </summary>
        public const int ReversePulseLength = 18;
        public const int ReverseBeforeLocking = 20;
        public const int Assa2500 = 21;
        public const int PWMValue = 22;
        public const int BatteryPassivation = 23;
        /// <summary>
        /// EngineGearing takes bytes 24 and 25, leaving CRC at 26 after the two-byte gearing value.
        /// </summary>
        public const int EngineGearing = 24;
        public const int CRC = 26;
    }
}
