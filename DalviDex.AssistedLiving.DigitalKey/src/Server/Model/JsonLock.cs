/*
 * Maps a lock between the Lock model and the JSON shape exchanged with the server, with Newtonsoft
 * attributes fixing the wire names. MapFromModel copies most fields from the model, uppercasing
 * addresses and serial, turning the protocol and versions into strings, and blanking the location,
 * key safe and medicine cabinet ids. MapToModel reverses this: it parses the protocol, casts
 * integers to enums, fills defaults for missing battery thresholds and derives the lock category
 * from whichever id is set. Both run the base mapping first and return false when it fails or the
 * object is not a Lock. LockWakeUpResolver picks a wake-up type from the same fields.
 */
using System;
using System.Collections.Generic;
using DalviDex.AssistedLiving.DigitalKey.Model;
using Newtonsoft.Json;
using DalviDex.AssistedLiving.Server.Objects;
using SharedCore.Device;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Model
{
    /// <summary>
    ///     Represent a Lock object received in json format from the server.
    /// </summary>
    public class JsonLock : JsonIdentifiableObject
    {
        /// <summary>
        /// Both Bluetooth addresses are uppercased in each direction. A null secondary address from
        /// JSON becomes an empty string on the model, while the primary address is uppercased
        /// directly.
        /// </summary>
        [JsonProperty("BluetoothAddress")]
        public string BluetoothAddress { get; set; } = string.Empty;

        [JsonProperty("BluetoothAddress2")]
        public string BluetoothAddress2 { get; set; } = string.Empty;

        [JsonProperty("SerialNumber")]
        public string SerialNumber { get; set; } = string.Empty;

        /// <summary>
        /// MapFromModel always sends these three ids empty. When reading, LockCategoryResolver
        /// checks them in the order location, key safe, medicine cabinet, and LockWakeUpResolver
        /// uses the last two.
        /// </summary>
        [JsonProperty("LocationId")]
        public string LocationId { get; set; } = string.Empty;

        [JsonProperty("KeySafeId")]
        public string KeySafeId { get; set; } = string.Empty;

        [JsonProperty("MedicineCabinetId")]
        public string MedicineCabinetId { get; set; } = string.Empty;

        /// <summary>
        /// The protocol enum travels as its decimal integer in a string, so value 2 becomes "2".
        /// MapToModel uses int.Parse, which throws FormatException on an empty or non-numeric
        /// string.
        /// </summary>
        [JsonProperty(nameof(Protocol))]
        public string Protocol { get; set; } = string.Empty;

        /// <summary>
        /// Transport and BatteryStatus carry raw enum integers. Casting them back does not check
        /// that the value is a defined enum member.
        /// </summary>
        [JsonProperty("Transport")]
        public int Transport { get; set; }

        [JsonProperty("BatteryPowered")]
        public bool BatteryPowered { get; set; }

        /// <summary>
        /// Starts at -1 when the key is absent, and MapToModel casts that -1 to the BatteryStatus
        /// enum unchanged.
        /// </summary>
        [JsonProperty("BatteryStatus")]
        public int BatteryStatus { get; set; } = -1;

        /// <summary>
        /// Internal members like this one still serialize because Newtonsoft includes non-public
        /// properties marked with JsonProperty. ManualWakeUp also drives LockWakeUpResolver.
        /// </summary>
        [JsonProperty("ManualWakeUp")]
        internal bool ManualWakeUp { get; set; }

        [JsonProperty("UnlockOnly")]
        internal bool UnlockOnly { get; set; }

        [JsonProperty("RequiresLiftedDoorHandleBeforeLocking")]
        public bool RequiresLiftedDoorHandleBeforeLocking { get; set; }

        /// <summary>
        /// A missing key keeps 210. An explicit JSON null reaches MapToModel as null, which also
        /// substitutes 210.
        /// </summary>
        [JsonProperty("BatteryLevelCritical")]
        public int? BatteryLevelCritical { get; set; } = 210;

        /// <summary>
        /// Depassivation level defaults to 0, and a JSON null also becomes 0 on the model.
        /// </summary>
        [JsonProperty("BatteryDepassivationLevel")]
        internal int? BatteryDepassivationLevel { get; set; } = 0;

        [JsonProperty("ClientIds")]
        public List<string> ClientIds { get; set; } = new List<string>();

        [JsonProperty(nameof(SoftwareVersion))]
        public JSONLockSoftwareVersion SoftwareVersion { get; set; } = new JSONLockSoftwareVersion();

        /// <summary>
        /// When null, MapToModel does not use a fixed number here: it takes the resolved critical
        /// level minus 10.
        /// </summary>
        [JsonProperty("BatteryLevelDisastrousBeforeLockOperation")]
        internal int? BatteryLevelDisastrousBeforeLockOperation { get; set; } = 220;

        /// <summary>
        /// The wire key is BatteryLevelDisastrous, not the property name. A missing key leaves this
        /// default of 200, but an explicit null becomes 220 in MapToModel.
        /// </summary>
        [JsonProperty("BatteryLevelDisastrous")]
        internal int? BatteryLevelDisastrousAfterLockOperation { get; set; } = 200;

        [JsonProperty("SupportsBatteryLevelDisastrous")]
        public bool SupportsBatteryLevelDisastrous { get; set; }

        /// <summary>
        /// Exchanged under the key BitByBitFirmwareDistributionSupported and copied to the model's
        /// B3FotaSupported in both directions.
        /// </summary>
        [JsonProperty("BitByBitFirmwareDistributionSupported")]
        internal bool B3FotaSupported { get; set; }

        /// <summary>
        /// Carries the bootloader version in the same three-string form as SoftwareVersion.
        /// </summary>
        [JsonProperty(nameof(BootloaderVersion))]
        internal JSONLockSoftwareVersion BootloaderVersion { get; set; } = new JSONLockSoftwareVersion();

        /// <summary>
        /// Sent under the key BatteryCriticalSinceUtc and copied to the model's
        /// BatteryStatusCriticalSince, with null allowed both ways.
        /// </summary>
        [JsonProperty("BatteryCriticalSinceUtc")]
        public DateTime? BatteryCriticalSince { get; set; }

        /// <summary>
        /// Resistor thresholds are always written out, but they are read back only when
        /// BatteryResistorSupported is true.
        /// </summary>
        [JsonProperty("ResistorBatteryLevelCritical")]
        public int? ResistorBatteryLevelCritical { get; set; }

        [JsonProperty("ResistorBatteryLevelDisastrous")]
        public int? ResistorBatteryLevelDisastrous { get; set; }

        [JsonProperty("BatteryResistorSupported")]
        public bool BatteryResistorSupported { get; set; }

        [JsonProperty(nameof(MeasuringEnergyCostSupported))]
        public bool MeasuringEnergyCostSupported { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
                return false;

            if (modelObject is DigitalKey.Model.Lock theLock)
            {
                // Uppercasing here and in MapToModel keeps one casing in both directions, so
                // "ab12" is stored as "AB12".
                BluetoothAddress = theLock.DeviceAddress.ToUpper();
                BluetoothAddress2 = theLock.SecondaryDeviceAddress.ToUpper();

                SerialNumber = theLock.SerialNumber.ToUpper();

                // Because these are blanked, a lock mapped out and back through this class
                // resolves to the ClientLock category.
                LocationId = string.Empty; /* Not used */
                KeySafeId = string.Empty; /* Not used */
                MedicineCabinetId = string.Empty; /* Not used */

                // The protocol enum is written as its underlying integer in decimal text, which
                // MapToModel parses back.
                Protocol = ((int)theLock.Protocol).ToString() ?? "";
                Transport = (int) theLock.Transport;
                BatteryPowered = theLock.BatteryPowered;
                BatteryStatus = (int) theLock.LastKnownBatteryStatus;
                ManualWakeUp = theLock.ManualWakeUp;
                UnlockOnly = theLock.UnlockOnly;
                RequiresLiftedDoorHandleBeforeLocking = theLock.RequiresLiftedDoorHandleBeforeLocking;
                BatteryLevelCritical = theLock.BatteryLevelCritical;
                ResistorBatteryLevelCritical = theLock.ResistorBatteryLevelCritical;
                BatteryDepassivationLevel = theLock.BatteryDepassivationLevel;
                // Each version part is stringified separately, so version 1.4.0 becomes Major "1",
                // Minor "4" and Revision "0".
                SoftwareVersion = new JSONLockSoftwareVersion
                {
                    Major = theLock.SoftwareVersion.Major.ToString() ?? "",
                    Minor = theLock.SoftwareVersion.Minor.ToString() ?? "",
                    Revision = theLock.SoftwareVersion.Revision.ToString() ?? ""
                };
                BootloaderVersion = new JSONLockSoftwareVersion
                {
                    Major = theLock.BootloaderVersion.Major.ToString() ?? "",
                    Minor = theLock.BootloaderVersion.Minor.ToString() ?? "",
                    Revision = theLock.BootloaderVersion.Revision.ToString() ?? ""
                };
                BatteryLevelDisastrousAfterLockOperation = theLock.BatteryLevelDisastrousAfterLockOperation;
                BatteryLevelDisastrousBeforeLockOperation = theLock.BatteryLevelDisastrousBeforeLockOperation;
                ResistorBatteryLevelDisastrous = theLock.ResistorBatteryLevelDisastrous;
                SupportsBatteryLevelDisastrous = theLock.SupportsBatteryLevelDisastrous;
                B3FotaSupported = theLock.B3FotaSupported;
                BatteryCriticalSince = theLock.BatteryStatusCriticalSince;
                BatteryResistorSupported = theLock.BatteryResistorSupported;
                MeasuringEnergyCostSupported = theLock.MeasuringEnergyCostSupported;
                return true;
            }

            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
                return false;

            if (modelObject is DigitalKey.Model.Lock theLock)
            {
                theLock.DeviceAddress = BluetoothAddress.ToUpper();
                theLock.SecondaryDeviceAddress = BluetoothAddress2?.ToUpper() ?? string.Empty;
                theLock.SerialNumber = SerialNumber.ToUpper();
                // int.Parse throws here if Protocol is empty or not numeric, and the exception
                // leaves the model partly updated.
                theLock.Protocol = (LockProtocolType) int.Parse(Protocol);
                theLock.Transport = (LockTransportType) Transport;
                theLock.BatteryPowered = BatteryPowered;
                theLock.LastKnownBatteryStatus = (BatteryStatus) BatteryStatus;
                theLock.ManualWakeUp = ManualWakeUp;
                theLock.UnlockOnly = UnlockOnly;
                theLock.RequiresLiftedDoorHandleBeforeLocking = RequiresLiftedDoorHandleBeforeLocking;
                // Null thresholds fall back: critical to 210 and depassivation to 0.
                theLock.BatteryLevelCritical = BatteryLevelCritical ?? 210;
                theLock.BatteryDepassivationLevel = BatteryDepassivationLevel ?? 0;
                // The category is derived from the three ids rather than read from JSON.
                theLock.Category = LockCategoryResolver(this);
                // A null version object leaves the model's current version in place. Otherwise the
                // three strings are rebuilt into a SoftwareVersion.
                if (SoftwareVersion != null)
                    theLock.SoftwareVersion = SharedCore.Model.SoftwareVersion.Build(SoftwareVersion.Major,
                        SoftwareVersion.Minor, SoftwareVersion.Revision, null);
                if (BootloaderVersion != null)
                    theLock.BootloaderVersion = SharedCore.Model.SoftwareVersion.Build(BootloaderVersion.Major,
                        BootloaderVersion.Minor, BootloaderVersion.Revision, null);
                // A null after-operation level falls back to 220.
                theLock.BatteryLevelDisastrousAfterLockOperation =
                    BatteryLevelDisastrousAfterLockOperation ?? 220;
                // This uses the critical level already resolved above. For example, a critical
                // level of null becomes 210, so this gives 200; a critical level of 230 gives 220.
                theLock.BatteryLevelDisastrousBeforeLockOperation = BatteryLevelDisastrousBeforeLockOperation ??
                                                                    theLock.BatteryLevelCritical -
                                                                    10;
                theLock.SupportsBatteryLevelDisastrous = SupportsBatteryLevelDisastrous;
                theLock.B3FotaSupported = B3FotaSupported;
                theLock.BatteryStatusCriticalSince = BatteryCriticalSince;
                theLock.BatteryResistorSupported = BatteryResistorSupported;
                theLock.MeasuringEnergyCostSupported = MeasuringEnergyCostSupported;
                // Resistor thresholds change only for locks that support the resistor, and a null
                // value keeps what the model already held. For other locks both stay untouched.
                if (BatteryResistorSupported)
                {
                    theLock.ResistorBatteryLevelCritical = ResistorBatteryLevelCritical ??
                                                           theLock.ResistorBatteryLevelCritical;
                    theLock.ResistorBatteryLevelDisastrous = ResistorBatteryLevelDisastrous ??
                                                             theLock.ResistorBatteryLevelDisastrous;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the category of the first non-empty id, checked in the order location, key safe,
        /// medicine cabinet. For example, KeySafeId and MedicineCabinetId both set gives
        /// KeySafeLock, and no id set gives ClientLock.
        /// </summary>
        private static LockCategoryType LockCategoryResolver(JsonLock s)
        {
            if (!string.IsNullOrEmpty(s.LocationId))
                return LockCategoryType.LocationLock;
            if (!string.IsNullOrEmpty(s.KeySafeId))
                return LockCategoryType.KeySafeLock;
            if (!string.IsNullOrEmpty(s.MedicineCabinetId))
                return LockCategoryType.MedicineCabinetLock;
            return LockCategoryType.ClientLock;
        }

        /// <summary>
        /// A manual wake-up lock tied to a key safe or medicine cabinet gets Push. Other manual
        /// wake-up locks get None on BLE transport when the platform reports BLE support, and Knock
        /// otherwise. With ManualWakeUp false, the result is None whatever the ids. For example,
        /// ManualWakeUp true, no ids and BLE transport on a device without BLE gives Knock.
        /// </summary>
        internal static LockWakeUpType LockWakeUpResolver(JsonLock s, INativeImplementations nativeImplementations)
        {
            /* KeySafes and medicine cabinet always use push connection, no matter what the lock really specifies. */
            if (!string.IsNullOrEmpty(s.KeySafeId) && s.ManualWakeUp)
                return LockWakeUpType.Push; // KeySafes always use push connection.
            if (!string.IsNullOrEmpty(s.MedicineCabinetId) && s.ManualWakeUp)
                return LockWakeUpType.Push; // Medicine cabinets always use push connection.
            if (s.ManualWakeUp)
                return s.Transport == (int) LockTransportType.BLE &&
                       nativeImplementations.IsBluetoothLESupported()
                    ? LockWakeUpType.None
                    : LockWakeUpType.Knock;
            return LockWakeUpType.None;
        }
    }
}
