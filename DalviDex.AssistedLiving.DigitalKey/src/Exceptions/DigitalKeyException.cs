using SharedCore.Exceptions;
using SharedResources.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DalviDex.AssistedLiving.DigitalKey.Exceptions
{
    /// <summary>
    /// Enum containing all Digital Key specific errorcodes.
    /// </summary>
#pragma warning disable CA1008
    public enum DigitalKeyErrorCode
    {
        // Bluetooth Transport Error codes
        DeviceDontSupportLockTransport = 60,
        /// <summary>
        /// These values are cast to int and carried as the exception's ErrorCode, so they appear in
        /// user-facing text such as "(66.3)"; renumbering changes what is shown.
        /// </summary>
        BluetoothConnectionFailed = 61,
        BluetoothConnectionLost = 62,
        InstallBlacklistFailed = 63,
        BluetoothCommandTimeout = 64,
        BluetoothLockControlEventFailed = 65,
        BluetoothWriteFailed = 66,
        BluetoothReadFailed = 67,
        DeviceDontSupportBluetoothTagTransport = 68,

        // Lock protocol Error codes
        DeviceDontSupportLockProtocol = 71,

        // Bluetooth Lock Control
        BluetoothLockControlUnlockFailed = 72,
        BluetoothLockControlLockFailed = 73,
        BluetoothLockControlFailed = 74,

        // Some BluetoothTransport errors
        BluetoothCommandNotSupported = 75,
        BluetoothInvalidCommand = 76,
        NoServicesAvailable = 77,
        // Failures of the Bluetooth LE central, by the names the app pages use.
        ERROR_LOCK_CONTROLREQUEST_CONNECTIONIMPOSSIBLE = BluetoothConnectionFailed,
        ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_PERIPHERALISDISCONNECTED = BluetoothConnectionLost,
        ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_ATTRIBUTETABLEREADFAILED = BluetoothReadFailed,
        ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_SERVICESDISCOVERYNOSERVICES = NoServicesAvailable,
        ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_FAIL = 78,
        ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_SERVICEINFONOTFOUND = 79,
        ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_SERVICESDISCOVERYFAILED = 80,
        ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_CHARACTERISTICDISCOVERYNOCHARACTERISTICS = 81,
        ERROR_DKC_INTERNAL_BLE_CENTRALDEVICE_CHARACTERISTICDISCOVERYFAILED = 82,

        // Unsorted
        MissingLock = 100,
        MissingAccess = 101,
        NoAvaiblePassthru = 102,
        LockOperationPermissionMissing = 103,
        LockBatteryCriticalForTooLong = 104,
        SuppliedSerialNumberIncorrect = 105,
        LegacyFirmwareUpgradeFailed = 106,
        FailedSettingBootMode = 107,
        FirmwareUpgradeNotSupported = 108,
        FirmwareFileNotAvailable = 109,
        FirmwareFileNotSupported = 110,
        MissingAccessByLockAccessSchedule = 111,
        MissingAccessByLockAccessScheduleTimeValidationFailed = 112,
        IncompatibleLockTransport = 113,
        B3FotaFirmwareUpgradeFailed = 114,
        DigitalKeyRequestInvalid = 115,
        ProtocolError = DigitalKeyRequestInvalid,
        // The lock does not know this phone, or the lock id is not known; names the app pages use.
        UnknownMacAddress = MissingAccess,
        UnknownLockObjectId = MissingLock,
        // Failures of the remote service connection, by the names the app pages use.
        ServiceConnectionError = 116,
        WebRTCOfferPackageInvalid = 117,
        ServerError = 118,
        ConnectionRefused = 119,

        LockControlCancelled = 131,
        // Names the time-and-attendance visit requests use for the lock control failures above.
        CouldNotOpenLock = BluetoothLockControlUnlockFailed,
        ClientUnLockingFailed = BluetoothLockControlUnlockFailed,
        CouldNotCloseLock = BluetoothLockControlLockFailed,
        ClientLockingFailed = BluetoothLockControlLockFailed,
        OperationCancelled = LockControlCancelled,
        RequestCancelled = LockControlCancelled,

        /// <summary>
        /// Default code for exceptions built from a message alone.
        /// </summary>
        Unknown = 255
    }

#pragma warning restore CA1008

    public static class DigitalKeyErrorCodeExtensions
    {
        /// <summary>
        /// The same number as a SharedCoreErrorCode, for a SharedCoreException that carries a
        /// Digital Key code.
        /// </summary>
        public static SharedCoreErrorCode GetSharedCoreErrorCode(this DigitalKeyErrorCode errorCode)
        {
            return (SharedCoreErrorCode)(int)errorCode;
        }
    }

    /// <summary>
    /// Exception for Digital Key
    /// </summary>
    [DebuggerDisplay("Message = {Message}, Errorcode = {ErrorCode}.{MinorErrorCode}")]
    public class DigitalKeyException : AbstractEnumErrorCodeException<DigitalKeyErrorCode>
    {
        /// <summary>
        /// Codes listed here resolve to a fixed message with no code suffix. Codes missing from it
        /// fall through to the switch in ResolveErrorMessage.
        /// </summary>
        readonly private Dictionary<DigitalKeyErrorCode, string> DigitalKeyExceptionErrorCodeMappings = new()
        {
            { DigitalKeyErrorCode.BluetoothConnectionFailed, SharedResource.ExceptionBluetoothConnectionFailed},
            { DigitalKeyErrorCode.BluetoothConnectionLost, SharedResource.ExceptionBluetoothConnectionLost},
            { DigitalKeyErrorCode.MissingAccess, SharedResource.ExceptionMissingAccess},
            { DigitalKeyErrorCode.DeviceDontSupportLockTransport, SharedResource.ExceptionDeviceDontSupportLockTransport},
            { DigitalKeyErrorCode.DeviceDontSupportLockProtocol, SharedResource.ExceptionDeviceDontSupportLockProtocol},
            { DigitalKeyErrorCode.LockOperationPermissionMissing, SharedResource.ExceptionLockOperationPermissionMissing},
            { DigitalKeyErrorCode.MissingAccessByLockAccessSchedule, SharedResource.TextLockAccessDeniedBySchedule},
            { DigitalKeyErrorCode.MissingAccessByLockAccessScheduleTimeValidationFailed, SharedResource.TextLockAccessDeniedByNoTimeCheck},
            { DigitalKeyErrorCode.FirmwareFileNotSupported, "Selected firware file is not supported"},
            { DigitalKeyErrorCode.LegacyFirmwareUpgradeFailed, $"{SharedResource.ExceptionFirmwareUpgradeFailed}{Environment.NewLine}{SharedResource.TextFirmwareUpgradeRebootLockWhenInTroubleHeader}"},
            { DigitalKeyErrorCode.B3FotaFirmwareUpgradeFailed, $"{SharedResource.ExceptionFirmwareUpgradeFailed}"},
            { DigitalKeyErrorCode.FailedSettingBootMode, SharedResource.ExceptionFailedSettingBootMode},            
            { DigitalKeyErrorCode.MissingLock, SharedResource.ExceptionLockIsMissing},
            { DigitalKeyErrorCode.BluetoothLockControlUnlockFailed, SharedResource.ExceptionBluetoothLockControlUnlockFailed},
            { DigitalKeyErrorCode.BluetoothLockControlLockFailed, SharedResource.ExceptionBluetoothLockControlLockFailed},
            { DigitalKeyErrorCode.BluetoothLockControlFailed, SharedResource.ExceptionBluetoothLockControlFailed},
        };

        /// <summary>
        /// Constructor for String message
        /// </summary>
        /// <param name="message"></param>
        public DigitalKeyException(string message) : this(DigitalKeyErrorCode.Unknown, 0, message, null) { }

        /// <summary>
        /// Constructor for error code enum
        /// </summary>
        /// <param name="errorCode"></param>
        public DigitalKeyException(DigitalKeyErrorCode errorCode) : this(errorCode, 0, errorCode.ToString(), null) { }

        /// <summary>
        /// Constructor for error code enum
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="minorErrorCode"></param>
        public DigitalKeyException(DigitalKeyErrorCode errorCode, int minorErrorCode) : this(errorCode, minorErrorCode, errorCode.ToString(), null) { }

        /// <summary>
        /// Constructor for error code enum with message
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="message"></param>
        public DigitalKeyException(DigitalKeyErrorCode errorCode, string message) : this(errorCode, 0, message, null) { }

        /// <summary>
        /// Constructor for error code enum with message
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public DigitalKeyException(DigitalKeyErrorCode errorCode, string message, Exception innerException) : this(errorCode, 0, message, innerException) { }

        /// <summary>
        /// Constructor for error code enum with message
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="minorErrorCode"></param>
        /// <param name="message"></param>
        public DigitalKeyException(DigitalKeyErrorCode errorCode, int minorErrorCode, string message) : this(errorCode, minorErrorCode, message, null) { }

        /// <summary>
        /// Constructor for error code enum with inner exception
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="minorErrorCode"></param>
        /// <param name="innerException"></param>
        public DigitalKeyException(DigitalKeyErrorCode errorCode, int minorErrorCode, Exception innerException) : this(errorCode, minorErrorCode, errorCode.ToString(), innerException) { }

        /// <summary>
        /// Constructor for error code enum with inner exception
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="innerException"></param>
        public DigitalKeyException(DigitalKeyErrorCode errorCode, Exception innerException) : this(errorCode, 0, errorCode.ToString(), innerException) { }

        /// <summary>
        /// Constructor for error code enum with message and inner exception
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="minorErrorCode"></param>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public DigitalKeyException(DigitalKeyErrorCode errorCode, int minorErrorCode, string message, Exception innerException) : base((int)errorCode, minorErrorCode, message, innerException) { }

        /// <summary>
        /// ErrorCode is stored as int by the base class; it is cast back here with no range check.
        /// </summary>
        public override DigitalKeyErrorCode GetEnumErrorCode()
        {
            return (DigitalKeyErrorCode)ErrorCode;
        }

        /// <summary>
        /// The dictionary takes precedence over the switch, so adding a code to the dictionary
        /// removes the "(code.minor)" suffix from its message.
        /// </summary>
        public override string ResolveErrorMessage()
        {
            if (DigitalKeyExceptionErrorCodeMappings.ContainsKey(GetEnumErrorCode()))
                return DigitalKeyExceptionErrorCodeMappings[GetEnumErrorCode()];

            // Unmapped codes get their text plus "(ErrorCode.MinorErrorCode)", e.g. "... (64.0)".
            // The fallback uses Message, which defaults to the enum name.
            return GetEnumErrorCode() switch
            {
                DigitalKeyErrorCode.BluetoothWriteFailed => $"{SharedResource.ExceptionBluetoothWriteFailed} ({ErrorCode}.{MinorErrorCode})",
                DigitalKeyErrorCode.BluetoothReadFailed => $"{SharedResource.ExceptionBluetoothReadFailed} ({ErrorCode}.{MinorErrorCode})",
                DigitalKeyErrorCode.InstallBlacklistFailed => $"{SharedResource.ExceptionInstallBlacklistFailed} ({ErrorCode}.{MinorErrorCode})",
                DigitalKeyErrorCode.BluetoothCommandTimeout => $"{SharedResource.ExceptionBluetoothCommandTimeout} ({ErrorCode}.{MinorErrorCode})",
                DigitalKeyErrorCode.BluetoothLockControlEventFailed => $"{SharedResource.ExceptionBluetoothLockControlEventFailed} ({ErrorCode}.{MinorErrorCode})",
                _ => $"{Message} ({ErrorCode}.{MinorErrorCode})",
            };
        }
    }
}
