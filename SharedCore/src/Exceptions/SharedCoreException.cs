/*
 * Exceptions here carry an integer major error code and a minor error code, and expose the major
 * code as a typed enum. SharedCoreException casts a SharedCoreErrorCode to int for the base class
 * and casts it back in GetEnumErrorCode. ResolveErrorMessage builds display text in a fixed order:
 * a lookup in a per-instance table of resource strings, then a Bluetooth-specific format,
 * otherwise the stored message with both codes appended. Constructors that take no message use the
 * enum member's name as the message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SharedCore.Time;
using SharedResources.Resources;

namespace SharedCore.Exceptions
{
    /// <summary>
    /// Lets each subclass expose the inherited integer ErrorCode as its own enum type T, which is
    /// constrained to value types.
    /// </summary>
    [Serializable]
    public abstract class AbstractEnumErrorCodeException<T> : AbstractException where T : struct
    {
        protected AbstractEnumErrorCodeException(int errorCode, int minorErrorCode, string message, Exception innerException) : base(errorCode, minorErrorCode, message, innerException)
        {
        }

        protected AbstractEnumErrorCodeException(int errorCode, int minorErrorCode, string message) : base(errorCode, minorErrorCode, message)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data through the base type's deserialization
        /// constructor.
        /// </summary>
        protected AbstractEnumErrorCodeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public abstract T GetEnumErrorCode();
    }

    [Serializable]
    public class SharedCoreException : AbstractEnumErrorCodeException<SharedCoreErrorCode>
    {
        /// <summary>
        /// Built once per instance, so the ServerTimeDiffToLarge text is formatted with the local
        /// time and last known server time at the moment the exception is constructed, not when the
        /// message is read. Because the field is NonSerialized, the table is not written with the
        /// exception's data.
        /// </summary>
        [NonSerialized]
        private readonly Dictionary<SharedCoreErrorCode, string> SharedCoreExceptionErrorCodeMappings = new Dictionary<SharedCoreErrorCode, string>()
        {
            { SharedCoreErrorCode.ResourceNotLoggedIn, SharedResource.ExceptionResourceNotLoggedIn },
            { SharedCoreErrorCode.InitNotCompleted, SharedResource.ExceptionInitNotCompleted },
            { SharedCoreErrorCode.AutomaticTimeNotEnabled, SharedResource.TextAutomaticTimeMustBeEnabled },
            { SharedCoreErrorCode.ServerTimeDiffToLarge, string.Format(SharedResource.TextPhoneTimeDiffersToMuch, DateTime.Now, TimeManager.LastKnownServerTimeUTC.ToLocalTime()) },
            { SharedCoreErrorCode.ServerContactFailed, SharedResource.ExceptionServerContactFailed },
            { SharedCoreErrorCode.UnknownServerErrorOccured, SharedResource.ExceptionUnknownServerErrorOccured },
            { SharedCoreErrorCode.FunctionNotSupported, SharedResource.ExceptionFunctionNotSupported },
            { SharedCoreErrorCode.SuspensionExpired, SharedResource.ExceptionSuspensionExpired },
            { SharedCoreErrorCode.MissingSuspensionTimestamp, SharedResource.ExceptionMissingSuspensionTimestamp },
            { SharedCoreErrorCode.MissingSuspensionRecoveryData, SharedResource.ExceptionMissingSuspensionRecoveryData },
            { SharedCoreErrorCode.MissingSuspensionEncryptionKey, SharedResource.ExceptionMissingSuspensionEncryptionKey },
            { SharedCoreErrorCode.LicenseRegistrationFailed, SharedResource.ExceptionLicenseRegistrationFailed },
            { SharedCoreErrorCode.StorageAccessFailed, SharedResource.ExceptionStorageAccessFailed },
            { SharedCoreErrorCode.BluetoothNotEnabled, SharedResource.TextBluetoothNotEnabled },
            { SharedCoreErrorCode.NFCNotAvailable, SharedResource.ExceptionNFCNotAvailable },
            { SharedCoreErrorCode.NFCNotEnabled, "NFC Not enabled." },
            { SharedCoreErrorCode.DevicePermissionsNotGranted, SharedResource.ExceptionDevicePermissionsNotGranted },
            { SharedCoreErrorCode.DeviceBatteryTooLow, SharedResource.TextDeviceBatteryToLowForFirmwareUpgradeDescription },
            { SharedCoreErrorCode.CoreNotRegistered, SharedResource.ExceptionCoreIsNotRegistered },
            { SharedCoreErrorCode.ServerUpgradeInProgress, SharedResource.ExceptionServerUpgradeInProgress },
            { SharedCoreErrorCode.ServerTimeout, SharedResource.ExceptionServerTimeout },
            { SharedCoreErrorCode.SSLCertificateCouldNotBeValidated, SharedResource.ExceptionSSLCertificateError },
            { SharedCoreErrorCode.WrongUsernameOrPassword, SharedResource.ExceptionWrongUsernameOrPassword },
            { SharedCoreErrorCode.DeviceNotValid, SharedResource.ExceptionDeviceNotValid },
            { SharedCoreErrorCode.MissingVitalInformation, SharedResource.ExceptionMissingVitalInformation },
            { SharedCoreErrorCode.ThirdPartyAuthenticationTimeout, SharedResource.ExceptionThirdPartyAuthenticationTimeout },
            { SharedCoreErrorCode.ThirdPartyAuthenticationInconsistency, SharedResource.ExceptionThirdPartyAuthenticationInconsistency },
            { SharedCoreErrorCode.LoginOnlineIsRequired, SharedResource.ExceptionLoginOnlineIsRequired },
            { SharedCoreErrorCode.TokenIsInvalid, SharedResource.ExceptionTokenIsInvalid }
        };

        /// <summary>
        /// Shown as the major part of the code in the UnknownBluetoothError message; for example,
        /// minor code 5 gives "(69.5)".
        /// </summary>
        private const int BluetoothErrorGroup = 69;

        /// <summary>
        /// Overloads without a message pass errorCode.ToString(), and overloads without a minor
        /// code pass 0. They chain to the two enum constructors, which cast the code to int.
        /// </summary>
        public SharedCoreException(SharedCoreErrorCode errorCode) : this(errorCode, 0, errorCode.ToString())
        {
        }

        public SharedCoreException(SharedCoreErrorCode errorCode, int minorErrorCode) : this(errorCode, minorErrorCode, errorCode.ToString())
        {
        }

        public SharedCoreException(SharedCoreErrorCode errorCode, string message) : this(errorCode, 0, message)
        {
        }

        public SharedCoreException(SharedCoreErrorCode errorCode, Exception innerException) : this(errorCode, 0, errorCode.ToString(), innerException)
        {
        }

        public SharedCoreException(SharedCoreErrorCode errorCode, int minorErrorCode, string message) : base((int)errorCode, minorErrorCode, message)
        {
        }

        public SharedCoreException(SharedCoreErrorCode errorCode, int minorErrorCode, string message, Exception innerException) : base((int)errorCode, minorErrorCode, message, innerException)
        {
        }

        /// <summary>
        /// Integer overloads take a major code directly, so it need not be a defined
        /// SharedCoreErrorCode member. GetEnumErrorCode then returns that value cast as it is.
        /// </summary>
        public SharedCoreException(int errorCode, int minorErrorCode, string message, Exception innerException) : base(errorCode, minorErrorCode, message, innerException)
        {
        }

        public SharedCoreException(int errorCode, int minorErrorCode, string message) : base(errorCode, minorErrorCode, message)
        {
        }

        protected SharedCoreException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override SharedCoreErrorCode GetEnumErrorCode()
        {
            // A plain cast, so an int with no matching member still comes back as an enum value
            // and simply misses the table and the switch.
            return (SharedCoreErrorCode) ErrorCode;
        }

        /// <summary>
        /// The mapping table is checked first, so a code listed there never reaches the switch, and
        /// its text carries no appended codes.
        /// </summary>
        public override string ResolveErrorMessage()
        {
            if (SharedCoreExceptionErrorCodeMappings.ContainsKey(GetEnumErrorCode()))
            {
                return SharedCoreExceptionErrorCodeMappings[GetEnumErrorCode()];
            }

            switch (GetEnumErrorCode())
            {
                // Keeps the resource text and puts the fixed group number in place of ErrorCode,
                // with the minor code after the dot.
                case SharedCoreErrorCode.UnknownBluetoothError:
                    return $"{SharedResource.ExceptionUnknownBluetoothError} ({BluetoothErrorGroup}.{MinorErrorCode})";
                default:
                    // Fallback for unmapped codes. For example, message "X" with ErrorCode 12 and
                    // MinorErrorCode 3 yields "X (12.3)".
                    return $"{Message} ({ErrorCode}.{MinorErrorCode})";
            }
        }

        /// <summary>
        /// Adds no data of its own, so only what the base class writes is serialized.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
