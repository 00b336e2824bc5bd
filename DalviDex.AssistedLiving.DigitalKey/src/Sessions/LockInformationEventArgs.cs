using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Event args for "building" lock information
    /// </summary>
    internal class LockInformationEventArgs : EventArgs
    {
        /// <summary>
        /// If the lock has possibly been de-passivated
        /// </summary>
        public bool IsLockPossiblyDepassivated { get; set; }

        /// <summary>
        /// Battery value read from lock before any re-passivation attempt
        /// </summary>
        public int BatteryValueBefore { get; set; }

        /// <summary>
        /// If a re-passivation attempt was executed, this value is the battery value AFTER the attempt
        /// </summary>
        public int BatteryValueAfter { get; set; }

        /// <summary>
        /// Firmware version read from lock
        /// </summary>
        public SoftwareVersion FirmwareVersion { get; set; }

        /// <summary>
        /// Battery resistor level read from lock after re-passivation
        /// </summary>
        public int? BatteryResistorValueAfter { get; set; } = 0;


        /// <summary>
        /// Initialises FirmwareVersion so readers get an empty version, never null, when the lock
        /// version was not read.
        /// </summary>
        internal LockInformationEventArgs()
        {
            // BatteryResistorValueAfter defaults to 0, not null, so null only appears when a
            // caller sets it on purpose.
            FirmwareVersion = new SoftwareVersion();
        }

    }
}
