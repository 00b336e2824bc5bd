/*
 * Static helpers for Lock objects. One group decides from settings, the battery-critical timestamp
 * and UTC time whether lock communication is about to be blocked or already is; it can persist a
 * Discharged status through the model manager. Another group picks the Bluetooth transport for
 * normal use or for firmware upgrade from what the lock offers and what the device supports, and
 * checks transport and protocol requirements. GetLockModel maps protocol, serial-number prefix,
 * transport and software version to a LockModelType; SupportsB3fotaDuringEngineControl is built on
 * it. CheckForCriticalAndDischargedBatteryStatus runs the blocking check over a list of locks and
 * hands a summary to a callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SharedCore.Settings;
using SharedCore.Time;
using SharedCore.Device;
using SharedCore.Model;
using SharedCore.Logging;

using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Settings;

using static System.String;

namespace DalviDex.AssistedLiving.DigitalKey.Helpers
{
    public static class LockHelpers
    {
        private const string DEBUG_TAG = "LockHelpers";

        /// <summary>
        /// Returns TimeSpan.Zero when communication must be blocked, the time remaining once the
        /// warning window has started, and TimeSpan.MaxValue when no block or warning applies. For
        /// example, with a delay of 24h and a warning delay of 20h: critical since 10h ago gives
        /// MaxValue, 22h ago gives 2h, and 26h ago gives Zero.
        /// </summary>
        public static async Task<TimeSpan> TimeLeftUntilBlockedLockOperation(Lock lockObject, ISettingsManager settingsManager, ModelManager model)
        {
            // Every gate must pass: a critical-since timestamp exists, the lock runs on battery,
            // and the deny-communication feature is enabled in settings. Otherwise the result is
            // MaxValue.
            if (lockObject.BatteryStatusCriticalSince.HasValue && lockObject.BatteryPowered && settingsManager.GetCoreSetting<bool>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunication))
            {
                if (lockObject.LastKnownBatteryStatus >= BatteryStatus.Critical)
                {
                    TimeSpan batteryStatusCriticalDenyCommunicationDelay = settingsManager.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay);
                    // The timestamp is subtracted from TimeManager's UTC time, so it is compared
                    // as a UTC value.
                    TimeSpan difference = TimeManager.GetTimeUTC() - lockObject.BatteryStatusCriticalSince.Value;

                    if (difference > batteryStatusCriticalDenyCommunicationDelay)
                    {
                        // The model is written only when the stored status is not already
                        // Discharged, so repeated checks after the deadline don't rewrite it. The
                        // critical-since time and the delay are passed along with the new status.
                        if (lockObject.LastKnownBatteryStatus != BatteryStatus.Discharged)
                        {
                            await model.UpdateLockBatteryStatus(lockObject.ObjectId, BatteryStatus.Discharged, lockObject.BatteryStatusCriticalSince, batteryStatusCriticalDenyCommunicationDelay);
                        }
                        return TimeSpan.Zero;
                    }
                    else if (difference > settingsManager.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationWarningDelay))
                    {
                        // Because difference is at most the delay here, the result lies between
                        // zero and the delay minus the warning delay.
                        return settingsManager.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay).Subtract(difference);
                    }
                }
            }
            return TimeSpan.MaxValue;
        }

        /// <summary>
        /// Applies the same deadline test as TimeLeftUntilBlockedLockOperation but only sets
        /// LastKnownBatteryStatus on the given object. Nothing is persisted and there is no warning
        /// window. A difference exactly equal to the delay does not mark the lock, because the test
        /// uses a strict greater-than.
        /// </summary>
        public static void CalculateBatteryStatusDischarged(Lock lockObject, ISettingsManager settingsManager)
        {
            if (settingsManager.GetCoreSetting<bool>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunication) && lockObject.BatteryPowered)
            {
                if (lockObject.BatteryStatusCriticalSince.HasValue && lockObject.LastKnownBatteryStatus >= BatteryStatus.Critical)
                {
                    TimeSpan difference = TimeManager.GetTimeUTC() - lockObject.BatteryStatusCriticalSince.Value;
                    if (difference > settingsManager.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunicationDelay))
                    {
                        lockObject.LastKnownBatteryStatus = BatteryStatus.Discharged;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the transport for normal lock operation. A single-transport lock gets its own
        /// transport only if the device supports it. DualMode and MixedMode locks prefer BLE and
        /// fall back to Classic. A null lock, an unsupported transport or any other Transport value
        /// gives Unknown.
        /// </summary>
        public static LockTransportType ExtractDefaultLockTransport(Lock lockObject, INativeImplementations nativeImplementations)
        {
            if (lockObject != null)
            {
                switch (lockObject.Transport)
                {
                    case LockTransportType.BLE:
                        if (nativeImplementations.IsBluetoothLESupported())
                        {
                            return LockTransportType.BLE;
                        }

                        break;
                    case LockTransportType.Classic:
                        if (nativeImplementations.IsBluetoothClassicSupported())
                        {
                            return LockTransportType.Classic;
                        }
                        break;
                    case LockTransportType.DualMode:
                        if (nativeImplementations.IsBluetoothLESupported())
                        {
                            return LockTransportType.BLE;
                        }
                        else if (nativeImplementations.IsBluetoothClassicSupported())
                        {
                            return LockTransportType.Classic;
                        }
                        break;
                    case LockTransportType.MixedMode:
                        if (nativeImplementations.IsBluetoothLESupported())
                        {
                            return LockTransportType.BLE;
                        }
                        else if (nativeImplementations.IsBluetoothClassicSupported())
                        {
                            return LockTransportType.Classic;
                        }
                        break;
                }
            }
            
            return LockTransportType.Unknown;
        }

        /// <summary>
        /// Same as ExtractDefaultLockTransport but with the reverse preference for DualMode and
        /// MixedMode: Classic first, then BLE. On a device that supports both, a DualMode lock gets
        /// BLE for normal use and Classic for upgrades.
        /// </summary>
        public static LockTransportType ExtractUpgradeLockTransport(this Lock lockObject, INativeImplementations nativeImplementations)
        {
            if (lockObject != null)
            {
                switch (lockObject.Transport)
                {
                    case LockTransportType.BLE:
                        if (nativeImplementations.IsBluetoothLESupported())
                        {
                            return LockTransportType.BLE;
                        }
                        break;
                    case LockTransportType.Classic:
                        if (nativeImplementations.IsBluetoothClassicSupported())
                        {
                            return LockTransportType.Classic;
                        }
                        break;
                    case LockTransportType.DualMode:
                        if (nativeImplementations.IsBluetoothClassicSupported())
                        {
                            return LockTransportType.Classic;
                        }
                        else if (nativeImplementations.IsBluetoothLESupported())
                        {
                            return LockTransportType.BLE;
                        }
                        break;
                    case LockTransportType.MixedMode:
                        if (nativeImplementations.IsBluetoothClassicSupported())
                        {
                            return LockTransportType.Classic;
                        }
                        else if (nativeImplementations.IsBluetoothLESupported())
                        {
                            return LockTransportType.BLE;
                        }
                        break;
                }
            }

            return LockTransportType.Unknown;
        }

        /// <summary>
        /// Only Tyra and Taurus protocols report that a transport is needed. A null lock or any
        /// other protocol gives false.
        /// </summary>
        public static bool IsLockTransportRequired(Lock lockObject)
        {
            if (lockObject != null)
            {
                switch (lockObject.Protocol)
                {
                    // Both Tyra and Taurus require transport
                    case LockProtocolType.Tyra:
                    case LockProtocolType.Taurus:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The requested transport must be Classic or BLE; any other requested value, such as
        /// DualMode, gives false. DualMode and MixedMode locks count as compatible with both
        /// Classic and BLE, and a null lock is never compatible.
        /// </summary>
        public static bool IsCompatibleWithLockTransport(Lock lockObject, LockTransportType transport)
        {
            if (lockObject != null)
            {
                switch (transport)
                {
                    case LockTransportType.Classic:
                        if (lockObject.Transport == LockTransportType.Classic || //Itself
                            lockObject.Transport == LockTransportType.DualMode || //Cant be selected without classic
                            lockObject.Transport == LockTransportType.MixedMode) //Cant be selected without classic
                        {
                            return true;
                        }
                        break;
                    case LockTransportType.BLE:
                        if (lockObject.Transport == LockTransportType.BLE || //Itself
                            lockObject.Transport == LockTransportType.DualMode || //Cant be selected without BLE
                            lockObject.Transport == LockTransportType.MixedMode) //Cant be selected without BLE
                        {
                            return true;
                        }

                        break;
                }
            }

            return false;
        }

        // Please update TyraBlobHelpers.ExtractLockVersionFromPropertiesData
        // whenever any of the lock model determinations here are altered
        public static LockModelType GetLockModel(Lock lockObject, SoftwareVersion version = null)
        {
            Logger.Debug(DEBUG_TAG, $"Getting LockModel for lock {lockObject}using explicit version {version}", "GetLockModel");

            // An explicit version overrides the lock's stored SoftwareVersion. That stored version
            // is also used when no version is passed.
            SoftwareVersion usedVersion = (lockObject.SoftwareVersion);
            if (version != null)
            {
                usedVersion = version;
            }
            switch (lockObject.Protocol)
            {
                case LockProtocolType.Tyra:
                    {
                        // Tyra locks are classified by a case-insensitive serial prefix, then by
                        // Major version. KE with Major 5 is split on Minor: 5.49 gives KE330_H2
                        // and 5.50 gives KE350_H2. KE with Major 10 maps to ME04_H2.
                        if (lockObject.SerialNumber.StartsWith("KE", StringComparison.OrdinalIgnoreCase))
                        {
                            switch (usedVersion.Major)
                            {
                                case 2:
                                    return LockModelType.KE300_H2;
                                case 4:
                                    return LockModelType.KE301_H2;
                                case 5:
                                    if (usedVersion.Minor < 50)
                                    {
                                        return LockModelType.KE330_H2;
                                    }
                                    else
                                    {
                                        return LockModelType.KE350_H2;
                                    }

                                case 9:
                                    return LockModelType.KE380_H2;

                                case 10:
                                    return LockModelType.ME04_H2;

                                default:
                                    return LockModelType.UNKNOWN;
                            }
                        }
                        else if (lockObject.SerialNumber.StartsWith("ME", StringComparison.OrdinalIgnoreCase))
                        {
                            // For ME serials, any Major not listed falls back on Minor: 7.10 gives
                            // ME04_H2, while 7.11 gives UNKNOWN.
                            switch (usedVersion.Major)
                            {
                                case 6:
                                    return LockModelType.ME04_H2;
                                case 11:
                                    return LockModelType.ME06_H2;
                                case 17:
                                    return LockModelType.ME07_H2;
                                case 19:
                                    return LockModelType.ME08_H2;

                                default:
                                    if (usedVersion.Minor == 10)
                                    {
                                        return LockModelType.ME04_H2;
                                    }
                                    else
                                    {
                                        return LockModelType.UNKNOWN;
                                    }
                            }
                        }
                        else if (lockObject.SerialNumber.StartsWith("KS", StringComparison.OrdinalIgnoreCase))
                        {
                            switch (usedVersion.Major)
                            {
                            }
                        }
                        else if (lockObject.SerialNumber.StartsWith("MC", StringComparison.OrdinalIgnoreCase))
                        {
                            switch (usedVersion.Major)
                            {
                                case 19:
                                    return LockModelType.MC03_H2;
                                default:
                                    return LockModelType.UNKNOWN;
                            }
                        }

                        // Reached for Tyra serials with any other prefix, and for any prefix whose
                        // inner branch above does not return.
                        return LockModelType.UNKNOWN;
                    }
                // Taurus and every unlisted protocol share this branch. A null or empty serial
                // gives UNKNOWN. A BLE transport selects a T4 model, and any other transport
                // (Classic, DualMode, MixedMode, Unknown) selects T6. KE and ME ignore the
                // version. KS uses Major 1 to 3 as separate models. MC maps Major 1 to MC01 and
                // Major 2 or 3 to MC03.
                case LockProtocolType.Taurus:
                default:
                    {
                        if (!IsNullOrEmpty(lockObject.SerialNumber))
                        {
                            if (lockObject.SerialNumber.StartsWith("KE", StringComparison.OrdinalIgnoreCase))
                            {
                                if (lockObject.Transport == LockTransportType.BLE)
                                    return LockModelType.KE380_T4;
                                else
                                    return LockModelType.KE380_T6;
                            }
                            else if (lockObject.SerialNumber.StartsWith("ME", StringComparison.OrdinalIgnoreCase))
                            {
                                if (lockObject.Transport == LockTransportType.BLE)
                                    return LockModelType.ME08_T4;
                                else
                                    return LockModelType.ME08_T6;
                            }
                            else if (lockObject.SerialNumber.StartsWith("KS", StringComparison.OrdinalIgnoreCase))
                            {
                                if (usedVersion.Major == 1)
                                {
                                    if (lockObject.Transport == LockTransportType.BLE)
                                        return LockModelType.KS01_T4;
                                    else
                                        return LockModelType.KS01_T6;
                                }
                                else if (usedVersion.Major == 2)
                                {
                                    if (lockObject.Transport == LockTransportType.BLE)
                                        return LockModelType.KS02_T4;
                                    else
                                        return LockModelType.KS02_T6;
                                }
                                else if (usedVersion.Major == 3)
                                {
                                    if (lockObject.Transport == LockTransportType.BLE)
                                        return LockModelType.KS03_T4;
                                    else
                                        return LockModelType.KS03_T6;
                                }
                            }
                            else if (lockObject.SerialNumber.StartsWith("MC", StringComparison.OrdinalIgnoreCase))
                            {
                                if (usedVersion.Major == 1)
                                {
                                    if (lockObject.Transport == LockTransportType.BLE)
                                        return LockModelType.MC01_T4;
                                    else
                                        return LockModelType.MC01_T6;
                                }
                                else if (usedVersion.Major == 2 || usedVersion.Major == 3)
                                {
                                    if (lockObject.Transport == LockTransportType.BLE)
                                        return LockModelType.MC03_T4;
                                    else
                                        return LockModelType.MC03_T6;
                                }
                            }
                        }
                        // Also reached for KS or MC serials whose Major has no mapping above, for
                        // example KS with Major 4.
                        return LockModelType.UNKNOWN;
                    }
            }
        }

        /// <summary>
        /// Checks the locks one after another, and each check may persist a Discharged status. The
        /// callback then receives three values: whether any lock is blocked, whether any lock is in
        /// its warning window, and the smallest remaining time. An empty list gives (false, false,
        /// MaxValue).
        /// </summary>
        public static async Task CheckForCriticalAndDischargedBatteryStatus(List<Lock> locks, ISettingsManager settingsManager, ModelManager modelManager, Func<bool, bool, TimeSpan, Task> func)
        {
            bool hasDischagerdLocks = false;
            bool hasCriticalLocks = false;
            TimeSpan criticalTimeLeft = TimeSpan.MaxValue;
            foreach (Lock lockObject in locks)
            {
                TimeSpan timeLeft = await TimeLeftUntilBlockedLockOperation(lockObject, settingsManager, modelManager);
                // A Zero result only sets the discharged flag and never lowers the minimum. A
                // MaxValue result is never below the starting MaxValue, so locks with no warning
                // don't count as critical. For example, results [MaxValue, 3h, Zero, 1h] give
                // (true, true, 1h).
                switch (timeLeft)
                {
                    case TimeSpan zero when zero == TimeSpan.Zero:
                        hasDischagerdLocks = true;
                        break;
                    case TimeSpan timeSpan when timeSpan < criticalTimeLeft:
                        hasCriticalLocks = true;
                        criticalTimeLeft = timeSpan;
                        break;
                }
            }

            await func(hasDischagerdLocks, hasCriticalLocks, criticalTimeLeft);
        }

        /// <summary>
        /// True only when the stored version maps to KE380_T4 or KE380_T6, which GetLockModel
        /// returns only for KE serials outside the Tyra branch. Each GetLockModel call also writes
        /// a debug log entry.
        /// </summary>
        public static bool SupportsB3fotaDuringEngineControl(this Lock lockObject)
        {
            if (GetLockModel(lockObject) == LockModelType.KE380_T4 || GetLockModel(lockObject) == LockModelType.KE380_T6)
            { 
                return true;
            }
            else
            {              
                return false;
            }
        }
    }
}
