/*
 * Settings read and written as JSON through Newtonsoft, each under a key equal to its property
 * name. Initialised properties supply defaults that survive whenever the JSON omits the key; the
 * rest stay 0, false or empty. The values cover login, caching, logging, refresh timing, lock
 * battery handling, firmware distribution, Bluetooth discovery, display options and the server
 * time zone.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalviDex.AssistedLiving.Server.Objects
{
    public class JSONSettings
    {
        /// <summary>
        /// Properties without an initializer, such as this one, read as 0 or false when their key
        /// is absent.
        /// </summary>
        [JsonProperty("DefaultTab")]
        public int DefaultTab { get; set; }

        [JsonProperty("LoginMethod")]
        public int LoginMethod { get; set; }

        [JsonProperty("LoginNameCharacters")]
        public int LoginNameCharacters { get; set; }

        [JsonProperty("PasswordCharacters")]
        public int PasswordCharacters { get; set; }

        [JsonProperty("ClearCacheAfterEndedWorkShift")]
        public bool ClearCacheAfterEndedWorkShift { get; set; }

        [JsonProperty("CacheDuration")]
        public int CacheDuration { get; set; }

        [JsonProperty("LockScreenDelay")]
        public int LockScreenDelay { get; set; }

        [JsonProperty ("LogLevel")]
        public int LogLevel { get; set; }

        /// <summary>
        /// Held as an int, unlike the bool switches around it, so the JSON must carry a number for
        /// it.
        /// </summary>
        [JsonProperty ("EnableCrashLog")]
        public int EnableCrashLog { get; set; }

        [JsonProperty ("RefreshDataFromHour")]
        public int RefreshDataFromHour { get; set; }

        [JsonProperty("RefreshDataRandomDelay")]
        public int RefreshDataRandomDelay { get; set; }

        [JsonProperty("DisplayConfirmLockingWasSuccessfulPopup")]
        public bool DisplayConfirmLockingWasSuccessfulPopup { get; set; }

        [JsonProperty("DisplayWarningOfNotConfirmedLockingPopup")]
        public bool DisplayWarningOfNotConfirmedLockingPopup { get; set; }

        [JsonProperty ("CriticalBatteryDenyLockCommunication")]
        public bool CriticalBatteryDenyLockCommunication { get; set; }

        [JsonProperty("DisplayPlannedTravelTime")]
        public bool DisplayPlannedTravelTime { get; set; }

        [JsonProperty ("UrlToLighthouseDrive")]
        public string UrlToLighthouseDrive { get; set; } = String.Empty;

        [JsonProperty("LighthouseDriveLabels")]
        public List<string> LighthouseDriveLabels { get; set; } = new List<string>();

        [JsonProperty ("UrlToLogServer")]
        public string UrlToLogServer { get; set; } = String.Empty;

        [JsonProperty ("NationalIdNumberDisplayMode")]
        public string NationalIdNumberDisplayMode { get; set; } = String.Empty;

        [JsonProperty ("ServicesDisplayMode")]
        public string ServicesDisplayMode { get; set; } = String.Empty;

        /// <summary>
        /// These bool settings default to true, so a missing key leaves the feature on rather than
        /// off.
        /// </summary>
        [JsonProperty ("RequireAutomaticTimeAndTimeZone")]
        public bool RequireAutomaticTimeAndTimeZone { get; set; } = true;

        [JsonProperty ("DisplayLockBatteryStatus")]
        public bool DisplayLockBatteryStatus { get; set; } = true;

        [JsonProperty ("InitiateSamlSsoUrl")]
        public string InitiateSamlSsoUrl { get; set; } = String.Empty;

        [JsonProperty ("EnableBatteryDepassivation")]
        public bool EnableBatteryDepassivation { get; set; } = true;

        [JsonProperty ("BitByBitFirmwareDistributionEnabled")]
        public bool BitByBitFirmwareDistributionEnabled { get; set; } = true;

        /// <summary>
        /// The transfer and backoff durations default to 5, 5, 5, 5, 10 and 15; the sequence allows
        /// 3 reconnections and packages of 200 bytes.
        /// </summary>
        [JsonProperty ("BitByBitFirmwareDistributionLockTransferDuration")]
        public int BitByBitFirmwareDistributionLockTransferDuration { get; set; } = 5;

        [JsonProperty ("BitByBitFirmwareDistributionUnlockTransferDuration")]
        public int BitByBitFirmwareDistributionUnlockTransferDuration { get; set; } = 5;

        [JsonProperty ("BitByBitFirmwareDistributionArrivalTransferDuration")]
        public int BitByBitFirmwareDistributionArrivalTransferDuration { get; set; } = 5;

        [JsonProperty ("BitByBitFirmwareDistributionDepartureTransferDuration")]
        public int BitByBitFirmwareDistributionDepartureTransferDuration { get; set; } = 5;

        [JsonProperty ("BitByBitFirmwareDistributionBackoffDuration")]
        public int BitByBitFirmwareDistributionBackoffDuration { get; set; } = 10;

        [JsonProperty ("BitByBitFirmwareDistributionSequenceTransferDuration")]
        public int BitByBitFirmwareDistributionSequenceTransferDuration { get; set; } = 15;

        [JsonProperty ("BitByBitFirmwareDistributionSequenceReconnections")]
        public int BitByBitFirmwareDistributionSequenceReconnections { get; set; } = 3;

        [JsonProperty ("BitByBitFirmwareDistributionPackageSizeBytes")]
        public int BitByBitFirmwareDistributionPackageSizeBytes { get; set; } = 200;

        [JsonProperty ("MaxDaysLockOperationAllowedWhileCritical")]
        public int MaxDaysLockOperationAllowedWhileCritical { get; set; } = 14;

        /// <summary>
        /// The four-argument constructor takes days first, so this is 60 days; Newtonsoft writes it
        /// as the text 60.00:00:00.
        /// </summary>
        [JsonProperty ("CriticalBatteryDenyLockCommunicationDelay")]
        public TimeSpan CriticalBatteryDenyLockCommunicationDelay { get; set; } = new TimeSpan (60, 0, 0, 0);

        /// <summary>
        /// Seven days, in the same days, hours, minutes, seconds form.
        /// </summary>
        [JsonProperty ("CriticalBatteryDenyLockCommunicationWarningDelay")]
        public TimeSpan CriticalBatteryDenyLockCommunicationWarningDelay { get; set; } = new TimeSpan (7, 0, 0, 0);

        /// <summary>
        /// The three-argument constructor takes hours, minutes and seconds, so this is 30 seconds;
        /// the next one is 10 seconds.
        /// </summary>
        [JsonProperty ("BluetoothClassicDiscoveryDuration")]
        public TimeSpan BluetoothClassicDiscoveryDuration { get; set; } = new TimeSpan (0, 0, 30);

        [JsonProperty ("BluetoothLowEnergyDiscoveryDuration")]
        public TimeSpan BluetoothLowEnergyDiscoveryDuration { get; set; } = new TimeSpan (0, 0, 10);

        /// <summary>
        /// Evaluated when each object is constructed, so a missing key keeps the local zone ID of
        /// the machine doing the deserializing; ID formats differ between Windows and other
        /// platforms.
        /// </summary>
        [JsonProperty ("ServerTimeZoneInfoId")]
        public string ServerTimeZoneInfoId { get; set; } = TimeZoneInfo.Local.Id;
    }
}
