using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Model;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Helpers
{
    /// <summary>
    /// Class which can be used to determine what firmware files (lighthouse drive) are compliant for
    /// specific Locks
    /// </summary>
    public static class FirmwareHelpers
    {
        private const string DEBUG_TAG = "FirmwareHelpers";

        /// <summary>
        /// Extracts the content type (Firmware or Bootloader Update) from the firmware file
        /// name extracted from Lighthouse Drive.
        /// </summary>
        /// <param name="filename">Filename</param>
        /// <returns>FirmwareContentType</returns>
        public static FirmwareContentType ExtractFirmwareContentType(string filename)
        {
            bool stringStartsWithApp = filename.StartsWith("APP_", StringComparison.OrdinalIgnoreCase);
            bool stringContainsBoot = filename.Contains("BOOT_", StringComparison.OrdinalIgnoreCase);

            if (stringStartsWithApp && stringContainsBoot)
            {
                return FirmwareContentType.BootloaderBundledFirmware;
            }

            if (stringStartsWithApp)
            {
                return FirmwareContentType.Firmware;
            }

            if (filename.StartsWith("BOOT_", StringComparison.OrdinalIgnoreCase))
            {
                return FirmwareContentType.BootloaderOnly;
            }

            return FirmwareContentType.Unknown;
        }

        /// <summary>
        /// Filters the list of firmwares and returns only update compatible ones for the specified <see cref="lockObject"/>.
        /// </summary>
        /// <param name="firmwares"></param>
        /// <param name="lockObject"></param>
        /// <returns></returns>
        public static List<FirmwareFile> FilterLockCompliantFirmwares(List<FirmwareFile> firmwares, Lock lockObject)
        {
            List<FirmwareFile> compliantFirmwares = new List<FirmwareFile>();

            var lockModel = LockHelpers.GetLockModel(lockObject, null);

            int lockMajorVersion = lockObject.SoftwareVersion.Major;
            Logger.Info(DEBUG_TAG, "Extracted filtering params: lock model: " + lockModel.ToString()
                + ", version major: " + lockMajorVersion.ToString());

            if (lockModel == LockModelType.UNKNOWN)
            {
                return compliantFirmwares;
            }

            Logger.Info(DEBUG_TAG, "Filtering " + firmwares.Count.ToString() + " firmwares for compliance with lockObject " + lockObject);

            foreach (var firmware in firmwares)
            {
                if (InnerFilterLockCompliantFirmware(firmware, lockObject, lockModel, lockMajorVersion))
                {
                    compliantFirmwares.Add(firmware);
                }
            }

            return compliantFirmwares;
        }

        /// <summary>
        /// Filters a <see cref="firmware"/> and checks, if it is compliant with the
        /// passed <see cref="lockObject"/>.
        /// </summary>
        /// <param name="firmware"></param>
        /// <param name="lockObject"></param>
        /// <returns></returns>
        public static bool FilterLockCompliantFirmware(FirmwareFile firmware, Lock lockObject)
        {
            var lockModel = LockHelpers.GetLockModel(lockObject, null);
            int lockMajorVersion = lockObject.SoftwareVersion.Major;

            if (lockModel == LockModelType.UNKNOWN)
            {
                return false;
            }

            return InnerFilterLockCompliantFirmware(firmware, lockObject, lockModel, lockMajorVersion);
        }

        /// <summary>
        /// Method, that checks if a lock supports the firmware upgrade process at all - regardless if it needs
        /// an upgrade. Thus Partners might control their firmware upgrade process (also for locks, that are on a higher
        /// firmware version, than released at that time!), the method allows a version parameter. If the method parameter
        /// is null, it takes the version from the lock object
        /// </summary>
        /// <param name="lockObject"></param>
        /// <returns></returns>
        public static bool SupportsFirmwareUpgrade(Lock lockObject, INativeImplementations nativeImplementations, SoftwareVersion version = null)
        {
            if (lockObject == null)
            {
                return false;
            }

            var defaultLockTransport = LockHelpers.ExtractDefaultLockTransport(lockObject, nativeImplementations);
            if (defaultLockTransport == LockTransportType.Unknown)
            {
                return false;
            }

            LockModelType lockModel = LockHelpers.GetLockModel(lockObject, version);

            SoftwareVersion softwareVersion = lockObject.SoftwareVersion;
            if (version != null)
            {
                softwareVersion = version;
            }

            switch (lockModel)
            {
                case LockModelType.KE380_T4:
                    // Only KE380 with software version >= 13.48 is able to perform software upgrades
                    return softwareVersion.Major > 13 || (softwareVersion.Major == 13 && softwareVersion.Minor >= 48);
                case LockModelType.ME08_T4:
                    return softwareVersion.Major > 1 || (softwareVersion.Major == 1 && softwareVersion.Minor >= 52);
                case LockModelType.KE380_T6:
                case LockModelType.ME08_T6:
                    return LockHelpers.ExtractUpgradeLockTransport(lockObject, nativeImplementations) != LockTransportType.BLE;
                case LockModelType.KE330_H2:
                    // Only KE330 with software version >= 5.47 is able to perform software upgrades
                    return softwareVersion.Major > 5 || (softwareVersion.Major == 5 && softwareVersion.Minor >= 47);
                case LockModelType.KE300_H2:
                case LockModelType.KE301_H2:
                    // KE301 is not able to perform software upgrades, they have to return & get a new lock!
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Method provides a minor helper function, so that one can extract the <see cref="SoftwareVersion"/> of
        /// <see cref="FirmwareFile"/> object.
        /// </summary>
        /// <returns>The firmware version.</returns>
        /// <param name="firmwareFile">Firmware file.</param>
        public static SoftwareVersion ExtractFirmwareVersion(this FirmwareFile firmwareFile)
        {
            const string pattern = @"[Vv](\d)+\.(\d)+\.(\d)+";

            Regex regEx = new Regex(pattern, RegexOptions.IgnoreCase);

            // Matches any Version pattern in the string
            var match = regEx.Match(firmwareFile.Name);

            if (match.Success)
            {
                string matchedPattern = match.Value;
                // remove first character 'v'
                return SoftwareVersion.Build(matchedPattern.Substring(1));
            }

            return new SoftwareVersion();
        }

        /// <summary>
        /// Method provides a predicate, that determines if a <see cref="Lock"/> instance is compliant
        /// with update process for critical firmwares
        /// </summary>
        /// <param name="lockObject">Lock Object.</param>
        /// <param name="currentLockFirmwareVersion">Current lock firmware version</param>
        /// <param name="nativeImplementations">Native implementations</param>
        public static bool SupportsCriticalFirmwareUpgrade(Lock lockObject, SoftwareVersion currentLockFirmwareVersion, INativeImplementations nativeImplementations)
        {
            if (!SupportsFirmwareUpgrade(lockObject, nativeImplementations, currentLockFirmwareVersion))
            {
                Logger.Info(DEBUG_TAG, $"Lock: {lockObject.SerialNumber} dosnt support firmware upgrade, " +
                    $"hase FW-Version: {currentLockFirmwareVersion.ToString()}.");
                return false;
            }

            if (currentLockFirmwareVersion.Major == 9 && currentLockFirmwareVersion.Minor >= 41)
            {
                return true;
            }
            // KE330 (major 5, minor 47+)
            if (currentLockFirmwareVersion.Major == 5 && currentLockFirmwareVersion.Minor >= 47)
            {
                return true;
            }
            // KE380 (major 13, minor 48+)
            if (currentLockFirmwareVersion.Major == 13 && currentLockFirmwareVersion.Minor >= 48)
            {
                return true;
            }

            return false;
        }

        private static bool InnerFilterLockCompliantFirmware(FirmwareFile firmware, Lock lockObject, LockModelType lockModel, int lockMajorVersion)
        {
            // see, if filename matches lock model
            Regex lockModelRegex = new Regex(@"^.*(" + lockModel.ToString() + ").*(.hex)$", RegexOptions.IgnoreCase);

            if (!lockModelRegex.IsMatch(firmware.Name))
            {
                return false;
            }

            // don# thave to go further for just bootloader files (Pic firmwares)
            if (firmware.ContentType == FirmwareContentType.BootloaderOnly)
            {
                if (!lockObject.B3FotaSupported)
                {
                    return false;
                }
                return true;
            }

            // check major version
            if (firmware.ContentType == FirmwareContentType.Firmware ||
                firmware.ContentType == FirmwareContentType.BootloaderBundledFirmware)
            {
                SoftwareVersion firmwareVersion = ExtractFirmwareVersion(firmware);
                if (!firmwareVersion.IsValid)
                {
                    return false;
                }

                if (firmwareVersion.Major != lockMajorVersion)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
