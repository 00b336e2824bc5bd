/*
 * Stores a Lock as one row on top of the SQLiteIdentifiableObject base. The row holds addresses
 * and identifiers, wake-up and transport settings, capability flags, battery thresholds with the
 * last known battery status, and the software and bootloader versions. MapFromModel and MapToModel
 * copy every column after the base mapping succeeds and return false for any other model type.
 * Only the two versions are converted: to text on the way in, and back to
 * SharedCore.Model.SoftwareVersion on the way out.
 */
using SQLite;
using System;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// A lock with its settings, capabilities and last known battery data. The versions are stored
    /// as text such as "2.14.3".
    /// </summary>
    internal class SQLiteLock : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// SerialNumber and DeviceAddress are the only indexed columns in this class. Lookups by
        /// SecondaryDeviceAddress or DiscoveredIdentifier therefore scan the table.
        /// </summary>
        [Column("SerialNumber")]
        [Indexed]
        public string SerialNumber { get; set; } = string.Empty;

        [Column("DeviceAddress")]
        [Indexed]
        public string DeviceAddress { get; set; } = string.Empty;

        [Column("SecondaryDeviceAddress")]
        public string SecondaryDeviceAddress { get; set; } = string.Empty;

        [Column("DiscoveredIdentifier")]
        public string DiscoveredIdentifier { get; set; } = string.Empty;

        [Column("Disconnected")]
        public bool Disconnected { get; set; }

        [Column("WakeUp")]
        public LockWakeUpType WakeUp { get; set; }

        /// <summary>
        /// The enum columns WakeUp, Category, Protocol and Transport, like LastKnownBatteryStatus,
        /// are copied unchanged in both directions.
        /// </summary>
        [Column("Category")]
        public LockCategoryType Category { get; set; }

        [Column("Protocol")]
        public LockProtocolType Protocol { get; set; }

        [Column("Transport")]
        public LockTransportType Transport { get; set; }

        /// <summary>
        /// Capability and behaviour flags. Each is copied unchanged in both directions, and this
        /// class acts on none of them.
        /// </summary>
        [Column("BatteryPowered")]
        public bool BatteryPowered { get; set; }

        [Column("ManualWakeUp")]
        public bool ManualWakeUp { get; set; }

        [Column("UnlockOnly")]
        public bool UnlockOnly { get; set; }

        [Column("RequiresLiftedDoorHandleBeforeLocking")]
        public bool RequiresLiftedDoorHandleBeforeLocking { get; set; }

        [Column("BatteryDepassivationLevel")]
        public int BatteryDepassivationLevel { get; set; }

        [Column("LastKnownBatteryStatus")]
        public BatteryStatus LastKnownBatteryStatus { get; set; }

        /// <summary>
        /// Nullable: a missing time is stored as NULL and comes back as null. The int thresholds
        /// below, by contrast, default to 0.
        /// </summary>
        [Column("BatteryStatusCriticalSince")]
        public DateTime? BatteryStatusCriticalSince { get; set; }

        /// <summary>
        /// The thresholds are plain ints. The code sets no range and compares them neither with
        /// each other nor with LastKnownBatteryStatus.
        /// </summary>
        [Column("BatteryLevelCritical")]
        public int BatteryLevelCritical { get; set; }

        [Column("BatteryLevelDisastrousBeforeLockOperation")]
        public int BatteryLevelDisastrousBeforeLockOperation { get; set; }

        [Column("BatteryLevelDisastrousAfterLockOperation")]
        public int BatteryLevelDisastrousAfterLockOperation { get; set; }

        [Column("SupportsBatteryLevelDisastrous")]
        public bool SupportsBatteryLevelDisastrous { get; set; }

        [Column("B3FotaSupported")]
        public bool B3FotaSupported { get; set; }

        [Column("BatteryResistorSupported")]
        public bool BatteryResistorSupported { get; set; }

        /// <summary>
        /// The resistor-based levels sit in their own columns, separate from BatteryLevelCritical
        /// and the two disastrous levels. Nothing here chooses between the two sets.
        /// </summary>
        [Column("ResistorBatteryLevelCritical")]
        public int ResistorBatteryLevelCritical { get; set; }

        [Column("ResistorBatteryLevelDisastrous")]
        public int ResistorBatteryLevelDisastrous { get; set; }

        [Column("MeasuringEnergyCostSupported")]
        public bool MeasuringEnergyCostSupported { get; set; }

        /// <summary>
        /// Text form of the version, empty when the model version was not valid. The conversion is
        /// done in MapFromModel and MapToModel.
        /// </summary>
        [Column("SoftwareVersion")]
        public string SoftwareVersion { get; set; } = string.Empty;

        [Column("BootloaderVersion")]
        public string BootloaderVersion { get; set; } = string.Empty;

        /// <summary>
        /// Copies the model into the columns after the base mapping. A mismatched model type
        /// returns false with the base columns already set.
        /// </summary>
        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is Lock o)
            {
                SerialNumber = o.SerialNumber;
                DeviceAddress = o.DeviceAddress;
                SecondaryDeviceAddress = o.SecondaryDeviceAddress;
                DiscoveredIdentifier = o.DiscoveredIdentifier;
                Disconnected = o.Disconnected;
                WakeUp = o.WakeUp;
                Category = o.Category;
                Protocol = o.Protocol;
                Transport = o.Transport;
                BatteryPowered = o.BatteryPowered;
                ManualWakeUp = o.ManualWakeUp;
                UnlockOnly = o.UnlockOnly;
                RequiresLiftedDoorHandleBeforeLocking = o.RequiresLiftedDoorHandleBeforeLocking;
                BatteryDepassivationLevel = o.BatteryDepassivationLevel;
                LastKnownBatteryStatus = o.LastKnownBatteryStatus;
                BatteryStatusCriticalSince = o.BatteryStatusCriticalSince;
                BatteryLevelCritical = o.BatteryLevelCritical;
                BatteryLevelDisastrousBeforeLockOperation = o.BatteryLevelDisastrousBeforeLockOperation;
                BatteryLevelDisastrousAfterLockOperation = o.BatteryLevelDisastrousAfterLockOperation;
                SupportsBatteryLevelDisastrous = o.SupportsBatteryLevelDisastrous;
                B3FotaSupported = o.B3FotaSupported;
                BatteryResistorSupported = o.BatteryResistorSupported;
                ResistorBatteryLevelCritical = o.ResistorBatteryLevelCritical;
                ResistorBatteryLevelDisastrous = o.ResistorBatteryLevelDisastrous;
                MeasuringEnergyCostSupported = o.MeasuringEnergyCostSupported;
                // Only a version whose IsValid is true is written as its ToString text, such as
                // 2.14.3. Any other version becomes an empty string, which MapToModel reads back
                // as a default version.
                SoftwareVersion = o.SoftwareVersion.IsValid ? o.SoftwareVersion.ToString() : string.Empty;
                BootloaderVersion = o.BootloaderVersion.IsValid ? o.BootloaderVersion.ToString() : string.Empty;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills a Lock from the columns after the base mapping. Other model types return false
        /// once the base has already run.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is Lock o)
            {
                o.SerialNumber = SerialNumber;
                o.DeviceAddress = DeviceAddress;
                o.SecondaryDeviceAddress = SecondaryDeviceAddress;
                o.DiscoveredIdentifier = DiscoveredIdentifier;
                o.Disconnected = Disconnected;
                o.WakeUp = WakeUp;
                o.Category = Category;
                o.Protocol = Protocol;
                o.Transport = Transport;
                o.BatteryPowered = BatteryPowered;
                o.ManualWakeUp = ManualWakeUp;
                o.UnlockOnly = UnlockOnly;
                o.RequiresLiftedDoorHandleBeforeLocking = RequiresLiftedDoorHandleBeforeLocking;
                o.BatteryDepassivationLevel = BatteryDepassivationLevel;
                o.LastKnownBatteryStatus = LastKnownBatteryStatus;
                o.BatteryStatusCriticalSince = BatteryStatusCriticalSince;
                o.BatteryLevelCritical = BatteryLevelCritical;
                o.BatteryLevelDisastrousBeforeLockOperation = BatteryLevelDisastrousBeforeLockOperation;
                o.BatteryLevelDisastrousAfterLockOperation = BatteryLevelDisastrousAfterLockOperation;
                o.SupportsBatteryLevelDisastrous = SupportsBatteryLevelDisastrous;
                o.B3FotaSupported = B3FotaSupported;
                o.BatteryResistorSupported = BatteryResistorSupported;
                o.ResistorBatteryLevelCritical = ResistorBatteryLevelCritical;
                o.ResistorBatteryLevelDisastrous = ResistorBatteryLevelDisastrous;
                o.MeasuringEnergyCostSupported = MeasuringEnergyCostSupported;
                // An empty or null column yields a new default SharedCore.Model.SoftwareVersion
                // without calling Build, so a row saved from an invalid version comes back as a
                // default one. Any other text, such as 2.14.3, is passed to SoftwareVersion.Build.
                o.SoftwareVersion = string.IsNullOrEmpty(SoftwareVersion) ? new SharedCore.Model.SoftwareVersion() : SharedCore.Model.SoftwareVersion.Build(SoftwareVersion);
                // The bootloader version follows the same rule: empty text gives a default
                // SoftwareVersion, and other text goes through Build.
                o.BootloaderVersion = string.IsNullOrEmpty(BootloaderVersion) ? new SharedCore.Model.SoftwareVersion() : SharedCore.Model.SoftwareVersion.Build(BootloaderVersion);
                return true;
            }

            return false;
        }
    }
}
