/*
 * Wraps the raw lock-information bytes reported by a lock and exposes typed readings from fixed
 * offsets in TyraLockInformationPosition. Each reading checks its own gate before decoding: the
 * protocol and this block's version byte for temperature, and the LockProperties flags for the
 * sync id, battery resistance and motor effect. Depending on the member, an unsupported reading
 * either throws NotSupportedException or returns null.
 */
using System;
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockInformation
    {
        private readonly byte[] lockInformationRaw;
        private readonly LockProperties lockProperties;

        public LockInformation(byte[] lockInformation, LockProperties lockProperties, Lock lockObject)
        {
            lockInformationRaw = lockInformation;
            this.lockProperties = lockProperties;
            Lock = lockObject;
        }

        public Lock Lock { get; }
        
        /// <summary>
        /// Non-Tyra locks report 0 here without reading the array.
        /// </summary>
        public int Version => Lock.Protocol == LockProtocolType.Tyra ? lockInformationRaw[TyraLockInformationPosition.Version] : 0;

        public bool SupportsTemperatureValue =>
            Lock.Protocol == LockProtocolType.Tyra && lockInformationRaw[TyraLockInformationPosition.Version] >= 2;

        public int TemperatureValueKelvin
        {
            get
            {
                if (SupportsTemperatureValue)
                {
                    return ByteHelper.ByteArrayToShort(lockInformationRaw, TyraLockInformationPosition.Temperature);
                }

                throw new NotSupportedException("TemperatureValue not supporter for this device.");
            }
        }
        /// <summary>
        /// Uses integer subtraction, so 295 K gives 22. Throws whenever TemperatureValueKelvin
        /// throws.
        /// </summary>
        public int TemperatureValueCelsius => TemperatureValueKelvin - 273;

        public int B3FotaSyncId
        {
            get
            {
                // Gated by the properties blob, not by this block's own version byte.
                if (lockProperties.SupportsB3fota)
                {
                    return ByteHelper.ByteArrayToInt(lockInformationRaw, TyraLockInformationPosition.B3FotaSyncId);
                }

                throw new NotSupportedException("B3FotaSyncId not supporter for this device.");
            }
        }

        /// <summary>
        /// Both battery bytes are read unconditionally, whatever the protocol.
        /// </summary>
        internal int BatteryValueBefore => lockInformationRaw[TyraLockInformationPosition.BatteryBefore];
        internal int BatteryValueAfter => lockInformationRaw[TyraLockInformationPosition.BatteryAfter];
        internal int? BatteryResistorValueAfter => lockProperties.SupportsBatteryResistance ? (int?)ByteHelper.ByteArrayToShort(lockInformationRaw, TyraLockInformationPosition.BattResistance) : null;
        internal int? MotorEffect => lockProperties.SupportsMotorEffect ? (int?)ByteHelper.ByteArrayToInt(lockInformationRaw, TyraLockInformationPosition.MtrEffect) : null;
        public string ToBase64String() => Convert.ToBase64String(lockInformationRaw);
    }
}
