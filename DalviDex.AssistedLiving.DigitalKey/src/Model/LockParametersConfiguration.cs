/*
 * Edits a lock's parameter block in place through typed properties. Each setting's byte offset is
 * chosen by protocol, because Tyra and other protocols lay the block out differently. Tyra-only
 * settings are also gated on flags in LockProperties and throw SharedCoreException with
 * NotSupported when the lock lacks them. Single-byte setters keep only the low 8 bits of the
 * value. GetParameters prepares the block for sending: for Harald it first writes a checksum into
 * byte 0x3F, so it belongs after all edits.
 */
using System;
using SharedCore.Exceptions;
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockParametersConfiguration
    {        
        public const short LOCKSMITH = 200;

        /// <summary>
        /// The caller's array is stored, not copied, so every setter changes it directly and
        /// GetParameters returns this same array.
        /// </summary>
        private readonly byte[] parameters;
        

        public Lock Lock { get; }
        public LockProperties Properties { get; }

        public LockParametersConfiguration(byte[] parameters, LockProperties properties, Lock lockObject)
        {
            this.parameters = parameters;
            Properties = properties;
            Lock = lockObject;
        }

        
        public byte[] GetParameters()
        {
            // Blocks for any other protocol are returned unchanged, with no checksum written.
            if (Lock.Protocol == LockProtocolType.Harald)
            {
                parameters[0x3F] = (byte) CalcChecksum();
            }
            return parameters;
        }
        
        #region Harald

        /// <summary>
        /// Sums bytes 0 to 62, keeps the sum modulo 256 and returns 255 minus it, so those bytes
        /// plus the checksum total 255 modulo 256. Example: a sum of 1000 gives 1000 % 256 = 232,
        /// so the checksum is 23.
        /// </summary>
        private int CalcChecksum()
        {
            int value;
            int result = 0;
            for (int i = 0; i < 63; i++)
            {
                value = parameters[i];
                if (parameters[i] < 0)
                {
                    value = parameters[i] + 256;
                }

                result += value;
            }
            result %= 256;
            return 255 - result;
        }

        #endregion

        public short LockSmithVersion
        {
            // Tyra keeps this at 0x01 and any other protocol at 0x00. Setting 300 stores 44, its
            // low byte.
            get => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x01 : 0x00];
            set => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x01 : 0x00] = (byte)value;
        }
        
        public short BrakePWMValue
        {
            get => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x02 : 0x03];
            set => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x02 : 0x03] = (byte)value;
        }
        
        public short BrakeLimitPWMValue
        {
            get => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x03 : 0x04];
            set => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x03 : 0x04] = (byte)value;
        }
        
        public bool GetEcoMode()
        {
            // Any nonzero byte counts as enabled, while SetEcoMode only ever writes 0 or 1.
            var isEnabled = parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x05 : 0x08];
            return isEnabled != 0;
        }

        public void SetEcoMode(bool value)
        {
            parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x05 : 0x08] = (byte)(value ? 1 : 0);
        }

        public short NumberOfKnocks
        {
            get => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x0C : 0x07];
            set => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x0C : 0x07] = (byte)value;
        }

        #region Tyra
        
        /// <summary>
        /// Only Tyra has a knocking switch byte. Other protocols always report true and ignore
        /// writes.
        /// </summary>
        public bool EnableKnocking
        {
            get
            {
                if (Lock.Protocol == LockProtocolType.Tyra)
                {
                    // Only exactly 1 reads as enabled; any other value, including 2, reads as
                    // disabled.
                    return parameters[0x0D] == 1;
                }

                return true;
            }

            set
            {
                if (Lock.Protocol == LockProtocolType.Tyra)
                {
                    if (value)
                    {
                        parameters[0x0D] = 1;
                    }
                    else
                    {
                        parameters[0x0D] = 0;
                    }
                }
            }
        }

        #endregion
        
        public short KnockSensitivity
        {
            get => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x0B : 0x01];
            set => parameters[Lock.Protocol == LockProtocolType.Tyra ? 0x0B : 0x01] = (byte)value;
        }
        
        public short MotorBacking
        {
            get
            {
                // Requires both the Harald protocol and a model that LockProperties marks as
                // supporting motor backing. The setter checks the same pair before writing.
                if (Lock.Protocol == LockProtocolType.Harald && Properties.SupportsMotorBacking)
                {
                    return parameters[0x02];
                }

                throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
            }
            set
            {
                if (Lock.Protocol != LockProtocolType.Harald || !Properties.SupportsMotorBacking)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                }

                parameters[0x02] = (byte)value;
            }
        }
        
        public short AdjustableBLERange
        {
            get 
            {
                // Getter and setter repeat the same guard, so both a read and a write of an
                // unsupported setting throw before the array is touched.
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsAdjustableBLERange) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                return parameters[0x10]; 
            }
            set
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsAdjustableBLERange) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                parameters[0x10] = (byte)value; 
            }
        }
        
        public short MaxReleasePWM
        {
            get 
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsMaxReleasePWM) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                return parameters[0x11]; 
            }
            set
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsMaxReleasePWM) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                parameters[0x11] = (byte)value;
            }
        }
        
        public short ReversePulseLength
        {
            get 
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsReversePulseLength) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                // Spans bytes 0x12 and 0x13. The setter writes the first two bytes returned by
                // ShortToByteArray into those positions, and the getter decodes them back with
                // ByteArrayToShort.
                return (short)ByteHelper.ByteArrayToShort(parameters, 0x12); 
            }
            set
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsReversePulseLength) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                byte[] data = ByteHelper.ShortToByteArray(value);
                parameters[0x12] = data[0];
                parameters[0x13] = data[1];
            }
        }
        
        public bool Assa2500
        {
            get 
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsAssa2500) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                // Byte 0x15 reads as true only when it is exactly 1; the setter writes only 0 or
                // 1.
                return parameters[0x15] == 1; 
            }
            set
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsAssa2500) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                if (value) {
                    parameters[0x15] = 1;
                } else {
                    parameters[0x15] = 0;
                }
            }
        }
        
        public bool ReverseBeforeLocking
        {
            get 
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsReverseBeforeLockingSupported) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                // Stored at 0x14, next to Assa2500 at 0x15, but its support check reads a
                // different properties flag.
                return parameters[0x14] == 1; 
            }
            set
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsReverseBeforeLockingSupported) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                if (value) {
                    parameters[0x14] = 1;
                } else {
                    parameters[0x14] = 0;
                }
            }
        }
        
        public short PWMValue
        {
            get 
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsPWMValue) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                return parameters[0x16]; 
            }
            set
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsPWMValue) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                parameters[0x16] = (byte)value;
            }
        }
        
        public short BatteryPassivation
        {
            get 
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsBatteryPassivation) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                // Available only when the properties blob is version 0x0A or later and its battery
                // passivation flag is set, as checked in LockProperties.
                return parameters[0x17]; 
            }
            set 
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsBatteryPassivation) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                parameters[0x17] = (byte)value;
            }
        }
        
        public short EngineGearing
        {
            get 
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsEngineGearing) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                // A two-byte value at 0x18 and 0x19, handled like ReversePulseLength. Reading or
                // writing it needs a block at least 0x1A bytes long.
                return (short)ByteHelper.ByteArrayToShort(parameters, 0x18); 
            }
            set
            {
                if (Lock.Protocol != LockProtocolType.Tyra || !Properties.SupportsEngineGearing) throw new SharedCoreException(SharedCoreErrorCode.NotSupported);
                byte[] data = ByteHelper.ShortToByteArray(value);
                parameters[0x18] = data[0];
                parameters[0x19] = data[1];
            }
        }

        /// <summary>
        /// Encodes the array as it stands and does not write the Harald checksum, so call
        /// GetParameters first if the encoded block must carry it.
        /// </summary>
        public string ToBase64String() => Convert.ToBase64String(parameters);
    }
}
