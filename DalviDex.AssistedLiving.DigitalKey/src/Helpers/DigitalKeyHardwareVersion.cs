/*
 * Fixed byte offsets into a lock's EE data block and parameter block, kept as constants so that
 * readers can index both blocks by field name.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Helpers
{
    internal struct HaraldEEDataPositions
    {
        public const int Version = 0;
        public const int BattBefore = 1;
        public const int BattAfter = 2;
        public const int SWMajor = 3;
        public const int SWMinor = 4;
        public const int LockMode = 5;

        /// <summary>
        /// From here the counters start two bytes apart, so each may span two bytes; WakeUpCnt at
        /// 19 and ConnectionCnt at 21 are spaced the same way.
        /// </summary>
        public const int UnlockCnt = 6;
        public const int StartCnt = 8;
        public const int LockCnt = 10;
        public const int WDTCnt = 12;
        public const int SWDTCnt = 14;

        public const int LockType = 16;

        public const int DoorType = 17;

        public const int Distance = 18;

        public const int WakeUpCnt = 19;
        public const int ConnectionCnt = 21;
        public const int CRC = 63;

    } 
}

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Byte offsets into the parameter block. NORVANIXTest and SaveCurves share offset 6.
    /// </summary>
    internal struct HaraldParameterPositions
    {
        public const int Version = 0;
        public const int MicSensitivity = 1;
        public const int MotorBacking = 2;
        public const int MotorPWM = 3;
        /// <summary>
        /// BrakeLimit starts at 4 and the next field at 6, so it may span two bytes; EcoMode
        /// likewise leaves offsets 8 to 11 before MotorCurrentMax.
        /// </summary>
        public const int BrakeLimit = 4;
        public const int NORVANIXTest = 6;
        public const int SaveCurves = 6;
        public const int NumberOfKnocks = 7;

        public const int EcoMode = 8;

        public const int MotorCurrentMax = 12;
        public const int MotorCurrentCnt = 13;
        public const int CRC = 63;

    }

}
