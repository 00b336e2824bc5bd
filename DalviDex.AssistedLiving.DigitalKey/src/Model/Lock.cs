using System;
using Newtonsoft.Json;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// A lock's settings, capabilities, and last known battery data.
    /// </summary>
    public class Lock : RenritoObject
    {
        public override RenritoObjectType GetRenritoObjectType() => RenritoObjectType.Lock;

        public LockWakeUpType WakeUp { get; set; }

        public LockCategoryType Category { get; set; }

        public LockProtocolType Protocol { get; set; }

        public LockTransportType Transport { get; set; }

        public bool BatteryPowered { get; set; }

        public bool ManualWakeUp { get; set; }

        public bool UnlockOnly { get; set; }

        /// <summary>
        /// Some locks (such as PED) need the lifted door handle before locking again
        /// </summary>
        public bool RequiresLiftedDoorHandleBeforeLocking { get; set; }

        /// <summary>
        /// Defaults to 0 when it is not set.
        /// </summary>
        public int BatteryDepassivationLevel { get; set; }
        
        /// <summary>
        /// This is the last known status of the battery for the lock.
        /// Should not be used for determining actual battery status when trying to unlock/lock/firmware update
        /// since this value is due to latest TimeStamp Field is updated in
        /// </summary>
        public BatteryStatus LastKnownBatteryStatus { get; internal set; }

        /// <summary>
        /// This is the latest time the lock battery went into BatteryStatusCritical.
        /// This can be used to determine a deny lock communication period since we know that the lock might be unable to open if end-user forces it after some time
        /// Is set to null is BatteryStatus is <b>not</d>b> critical.
        /// </summary>
        public DateTime? BatteryStatusCriticalSince { get; set; }

        /// <summary>
        /// The battery level at which the lock battery is considered critical.
        /// </summary>
        public int BatteryLevelCritical { get; set; } = 210;

        /// <summary>
        /// The battery level when there is a disaster situation. Probably just the internal energy to open the lock. <para>
        /// This will not make the batterylevel value to change is battery status.
        /// </summary>
        internal int BatteryLevelDisastrousBeforeLockOperation { get; set; }
        
        /// <summary>
        /// The counterpart to the level before a lock operation, read after the operation.
        /// </summary>
        internal int BatteryLevelDisastrousAfterLockOperation { get; set; }

        /// <summary>
        /// Boolean if this lock supports disastrous battery level. <para>Located in LockCapabilities</para>
        /// </summary>
        internal bool SupportsBatteryLevelDisastrous { get; set; }

        /// <summary>
        /// Boolean if this lock supports B3 fota or not. <para>Located in LockCapabilities</para>
        /// </summary>
        public bool B3FotaSupported { get; set; }

        /// <summary>
        /// Boolean that determines of the lock can run B1 and B2 firmware update when only 900-1000mV is left on the battery. <para>Located in LockCapabilities</para>
        /// </summary>
        public bool BatteryResistorSupported { get; set; }

        /// <summary>
        /// The resistor battery level critical
        /// </summary>
        public int ResistorBatteryLevelCritical { get; set; } = 6300;

        /// <summary>
        /// The resistor battery level disastrous
        /// </summary>
        public int ResistorBatteryLevelDisastrous { get; set; } = 6000;

        /// <summary>
        /// Boolean that determines if the lock can measure energy cost for opening/capabilites is set to use energy measurement 
        /// </summary>
        public bool MeasuringEnergyCostSupported { get; set; }

        /// <summary>
        /// The software version of this lock read from the lock device.<para>AKA_0V3 and AKA_54x_BVX_Inc.x flavor</para>
        /// </summary>
        public SoftwareVersion SoftwareVersion { get; set; } = new SoftwareVersion();

        /// <summary>
        /// The boot loader version of this lock read from the lock device.<para>BootLoader[768]</para>
        /// </summary>
        public SoftwareVersion BootloaderVersion { get; set; } = new SoftwareVersion();

        /// <summary>
        /// Identifier the lock was found under during discovery, set in this assembly only.
        /// </summary>
        internal string DiscoveredIdentifier { get; set; } = string.Empty;

        internal string SecondaryDeviceAddress { get; set; } = string.Empty;

        /// <summary>
        /// True for a lock downloaded as disconnected (for locksmiths), false for the locks of
        /// the user's organizations.
        /// </summary>
        public bool Disconnected { get; set; }
    }
}
