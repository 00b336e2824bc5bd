/*
 * Result of a lock control session carrying battery status (Unknown until set) and depassivation
 * and firmware upgrade flags. Engine control success starts true. Only
 * CriticalFirmwareUpgradeAccepted is publicly settable, so callers can record the user's answer
 * there.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class LockControlResponse : AbstractB3fotaLockSessionResponse
    {
        public BatteryStatus BatteryStatus { get; internal set; } = BatteryStatus.Unknown;
        public bool AskForDepassivation { get; internal set; }
        public bool LockEngineControlSuccessfull { get; internal set; } = true;
        public bool CriticalFirmwareUpgradeNeeded { get; internal set; }
        /// <summary>
        /// Whether the user accepts an critical firmware upgrade or not.
        /// </summary>
        public bool CriticalFirmwareUpgradeAccepted { get; set; }
    }
}
