/*
 * Decodes a lock's properties blob into version information and capability flags, which
 * LockParametersConfiguration and LockInformation consult before touching their own byte blocks.
 * The constructor copies the protocol from the lock and extracts the lock version, plus the
 * bootloader version for Tyra. It then derives LockModel from the lock and that version.
 * Byte-based flags read the blob at TyraPropertiesPositions each time they are evaluated, while
 * model-based flags switch on LockModel.
 */
using System;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Model;
using DalviDex.AssistedLiving.DigitalKey.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockProperties
    {
        /// <summary>
        /// Stored as given and read lazily by the flags, so later changes to the caller's array
        /// change their answers.
        /// </summary>
        private readonly byte[] propertiesRaw;

        public Lock LockObject { get; }
        
        public SoftwareVersion LockVersion { get; set; } = new SoftwareVersion();
        public SoftwareVersion BootloaderVersion { get; set; } = new SoftwareVersion();
        public LockModelType LockModel { get; set; } = LockModelType.UNKNOWN;
        /// <summary>
        /// The flags test this property rather than LockObject.Protocol, so assigning it after
        /// construction changes which flags can be true.
        /// </summary>
        public LockProtocolType ProtocolType { get; set; } = LockProtocolType.Unknown;

        public LockProperties(byte[] bytes, Lock lockObject)
        {
            propertiesRaw = bytes;
            LockObject = lockObject;
            ProtocolType = LockObject.Protocol;
            // Harald reads the lock version starting at byte 0x00, and Tyra parses both versions
            // through TyraBlobHelpers. Other protocols keep the default SoftwareVersion objects.
            switch (ProtocolType)
            {
                case LockProtocolType.Harald:
                    LockVersion = SoftwareVersion.Build(propertiesRaw, 0x00, false);
                    break;
                
                case LockProtocolType.Tyra:
                    LockVersion = TyraBlobHelpers.ExtractLockVersionFromPropertiesData(propertiesRaw);
                    BootloaderVersion = TyraBlobHelpers.ExtractBootloaderVersionFromPropertiesData(propertiesRaw);
                    break;

                default:
                    break;
            }

            // Runs after the switch, so the model is derived from the parsed version; for an
            // unrecognised protocol it sees the default version.
            LockModel = LockHelpers.GetLockModel(lockObject, LockVersion);
        }

        /// <summary>
        /// Each Tyra flag needs three things: the Tyra protocol, the blob's version byte at or
        /// above a threshold, and its flag byte at least 1. The &amp;&amp; chain short-circuits, so
        /// a flag byte is read only once the version shows the blob is new enough. Example: version
        /// 0x03 with the flag bytes set enables MaxReleasePWM but not Assa2500, which needs 0x05.
        /// </summary>
        public bool SupportsAdjustableBLERange =>
            (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x02 && propertiesRaw[(int)TyraPropertiesPositions.BLERangeSupported] >= 0x01);
        /// <summary>
        /// The extra length check stops the read when the blob has 8 or fewer bytes.
        /// </summary>
        public bool SupportsMaxReleasePWM => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x03 && propertiesRaw.Length > 0x08 && propertiesRaw[(int)TyraPropertiesPositions.MaxReleasePWMAndReversePulseLength] >= 0x01);
        /// <summary>
        /// Reads the same flag byte as SupportsMaxReleasePWM, so the two always agree.
        /// </summary>
        public bool SupportsReversePulseLength => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x03 && propertiesRaw.Length > 0x08 && propertiesRaw[(int)TyraPropertiesPositions.MaxReleasePWMAndReversePulseLength] >= 0x01);
        public bool SupportsAssa2500 => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x05 && propertiesRaw[(int)TyraPropertiesPositions.Assa2500Supported] >= 0x01);
        public bool SupportsReverseBeforeLockingSupported => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x04 && propertiesRaw[(int)TyraPropertiesPositions.ReverseBeforeLockingSupported] >= 0x01);
        public bool SupportsPWMValue => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x06 && propertiesRaw[(int)TyraPropertiesPositions.PWMValueSupported] >= 0x01);
        public bool SupportsB3fota => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x08 && propertiesRaw[(int)TyraPropertiesPositions.B3fotaSupported] >= 0x01);
        /// <summary>
        /// Depends only on the lock's category, not on the blob or the protocol.
        /// </summary>
        public bool SupportsLiftDoorHandleBeforeLocking => LockObject?.Category == LockCategoryType.ClientLock;
        /// <summary>
        /// Model-based flags return false for UNKNOWN and for any model not listed.
        /// </summary>
        public bool SupportsNumberOfKnocks
        {
            get
            {
                switch (LockModel)
                {
                    case LockModelType.KE350_H2:
                    case LockModelType.KE380_H2:
                    case LockModelType.KE380_T6:
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// The widest model list here. It includes the KS, ME08 and MC03 models, which have none of
        /// the per-setting model flags below.
        /// </summary>
        public bool SupportsWritingSettings 
        {
            get
            {
                switch(LockModel)
                {
                    case LockModelType.KE380_T6:
                    case LockModelType.KE380_H2:
                    case LockModelType.KE380_T4:
                    case LockModelType.KE350_H2:
                    case LockModelType.KE330_H2:
                    case LockModelType.KE301_H2:
                    case LockModelType.KE300_H2:
                    case LockModelType.KS01_H2:
                    case LockModelType.KS02_T6:
                    case LockModelType.KS02_T4:
                    case LockModelType.KS03_T6:
                    case LockModelType.KS03_T4:
                    case LockModelType.ME08_T4:
                    case LockModelType.MC03_T4:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool SupportsBrakePWMValue 
        { 
            get
            {
                switch(LockModel)
                {
                    case LockModelType.KE380_T6:
                    case LockModelType.KE380_H2:
                    case LockModelType.KE380_T4:                    
                    case LockModelType.KE350_H2:
                    case LockModelType.KE330_H2:
                    case LockModelType.KE301_H2:
                    case LockModelType.KE300_H2:
                        return true;
                    default:
                        return false;
                }  
            }
        }

        /// <summary>
        /// Uses the same model list as SupportsBrakePWMValue.
        /// </summary>
        public bool SupportsBreakPWMLimitValue 
        { 
            get
            {
                switch(LockModel)
                {
                    case LockModelType.KE380_T6:
                    case LockModelType.KE380_H2:
                    case LockModelType.KE380_T4:                    
                    case LockModelType.KE350_H2:
                    case LockModelType.KE330_H2:
                    case LockModelType.KE301_H2:
                    case LockModelType.KE300_H2:
                        return true;
                    default:
                        return false;
                }  
            }
        }

        public bool SupportsEcoMode
        {
            get
            {
                switch (LockModel)
                {
                    case LockModelType.KE380_T6:
                    case LockModelType.KE380_H2:
                    case LockModelType.KE380_T4:
                    case LockModelType.KE350_H2:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Null for non-Tyra locks or below version 0x0B; otherwise the raw byte at EcoModeMax,
        /// from 0 to 255.
        /// </summary>
        public int? SupportedEcoModeMax => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x0B) ? (int?)propertiesRaw[(int)TyraPropertiesPositions.EcoModeMax] : null;
        
        /// <summary>
        /// These three flags share the 0x0A version threshold and differ only in which flag byte
        /// they read.
        /// </summary>
        public bool SupportsBatteryPassivation => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x0A && propertiesRaw[(int)TyraPropertiesPositions.BatteryPassivation] >= 0x01);
        public bool SupportsEngineGearing => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x0A && propertiesRaw[(int)TyraPropertiesPositions.EngineGear] >= 0x01);
        public bool SupportsParamControlBytes => (ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x0A && propertiesRaw[(int)TyraPropertiesPositions.ParamControlBytes] >= 0x01);
        /// <summary>
        /// Version 0x0B is the threshold for battery resistance, motor effect and
        /// SupportedEcoModeMax. When these two are false, LockInformation returns null for its
        /// matching readings.
        /// </summary>
        public bool SupportsBatteryResistance => ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x0B && propertiesRaw[(int)TyraPropertiesPositions.BatteyResistance] >= 0x01;
        public bool SupportsMotorEffect => ProtocolType == LockProtocolType.Tyra && propertiesRaw[(int)TyraPropertiesPositions.Version] >= 0x0B && propertiesRaw[(int)TyraPropertiesPositions.MotorEffect] >= 0x01;

        /// <summary>
        /// Only KE380_T6 qualifies. EnableKnocking in LockParametersConfiguration checks the
        /// protocol, not this flag.
        /// </summary>
        public bool SupportsEnableKnocking
        {
            get
            {
                switch (LockModel)
                {
                    case LockModelType.KE380_T6:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool SupportsKnockSensitivity
        {
            get
            {
                switch (LockModel)
                {
                    case LockModelType.KE330_H2:
                    case LockModelType.KE350_H2:
                    case LockModelType.KE380_H2:                    
                    case LockModelType.KE380_T6:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// MotorBacking in LockParametersConfiguration also requires Harald, so this flag alone
        /// does not enable it.
        /// </summary>
        public bool SupportsMotorBacking
        {
            get
            {
                switch (LockModel)
                {
                    case LockModelType.KE350_H2:
                        return true;
                    default:
                        return false;
                }
            }
        }
        
        /// <summary>
        /// Builds a multi-line dump of the lock id, the raw bytes as formatted by ByteHelper, and
        /// every capability flag evaluated at call time.
        /// </summary>
        public override string ToString()
        {
            return "LockProperties for lock (" + LockObject.ObjectId + ") " + 
                   Environment.NewLine + "Bytes: " + ByteHelper.ByteArrayToString(propertiesRaw) +
                   Environment.NewLine + "SupportsAdjustableBLERange: " + SupportsAdjustableBLERange +
                   Environment.NewLine + "SupportsMaxReleasePWM: " + SupportsMaxReleasePWM +
                   Environment.NewLine + "SupportsReversePulseLength: " + SupportsReversePulseLength +
                   Environment.NewLine + "SupportsAssa2500: " + SupportsAssa2500 +
                   Environment.NewLine + "SupportsReverseBeforeLockingSupported: " + SupportsReverseBeforeLockingSupported +
                   Environment.NewLine + "SupportsPWMValue: " + SupportsPWMValue +
                   Environment.NewLine + "SupportsB3fota: " + SupportsB3fota +
                   Environment.NewLine + "SupportsLiftDoorHandleBeforeLocking: " + SupportsLiftDoorHandleBeforeLocking +
                   Environment.NewLine + "SupportsNumberOfKnocks: " + SupportsNumberOfKnocks +
                   Environment.NewLine + "SupportsWritingSettings: " + SupportsWritingSettings +
                   Environment.NewLine + "SupportsBrakePWMValue: " + SupportsBrakePWMValue +
                   Environment.NewLine + "SupportsBreakPWMLimitValue: " + SupportsBreakPWMLimitValue +
                   Environment.NewLine + "SupportsEcoMode: " + SupportsEcoMode +
                   Environment.NewLine + "SupportsEnableKnocking: " + SupportsEnableKnocking +
                   Environment.NewLine + "SupportsKnockSensitivity: " + SupportsKnockSensitivity +
                   Environment.NewLine + "SupportsMotorBacking: " + SupportsMotorBacking;
        }

        /// <summary>
        /// Encodes the raw blob unchanged; the parsed versions and model are not part of the
        /// output.
        /// </summary>
        public string ToBase64String() => Convert.ToBase64String(propertiesRaw);
    }
}
