// ReSharper disable once CheckNamespace
namespace SharedCore.Exceptions
{
    /// <summary>
    /// Numbers are explicit and gappy, so new codes need an unused number. No member is 0, so
    /// default(SharedCoreErrorCode) matches no name.
    /// </summary>
    public enum SharedCoreErrorCode
    {
        InitNotCompleted = 1,
        DeviceHardwareNotFound = 2,
        AppVersionNotSet = 3,

        SuspensionExpired = 7,
        MissingSuspensionRecoveryData = 8,
        MissingSuspensionEncryptionKey = 9,
        MissingSuspensionTimestamp = 10,

        LicenseRegistrationFailed = 11,

        StorageAccessFailed = 20,
        AutomaticTimeNotEnabled = 21,
        ServerTimeDiffToLarge = 22,
        WrongUsernameOrPassword = 23,
        CoreNotRegistered = 24,
        ResourceNotLoggedIn = 26,

        UnknownBluetoothError = 69,

        Aborted = 70,
        Cancelled = 71,

        InvalidFormat = 72,

        DevicePermissionsNotGranted = 80,
        BluetoothNotEnabled = 81,
        NFCNotAvailable = 82,
        NFCNotEnabled = 83,
        NFCNotActivated = 84,
        DeviceBatteryTooLow = 85,

        SuppliedBluetoothAddressIncorrect = 104,

        UnknownNFCError = 105,

        ServerContactFailed = 106,
        UnknownServerErrorOccured = 107,
        FunctionNotSupported = 108,
        DeviceNotValid = 111,
        ServerUpgradeInProgress = 112,
        ServerBadRequest = 113,
        ServerConflict = 114,
        ServerTimeout = 115,

        SSLCertificateCouldNotBeValidated = 118,

        ThirdPartyAuthenticationTimeout = 150,
        ThirdPartyAuthenticationInconsistency = 151,
        MissingServiceProviderUrl = 152,
        LoginOnlineIsRequired = 153,
        TokenIsInvalid = 154,

        SoftwareVersionDeprecated = 170,
        SoftwareVersionObsolete = 171,

        InvalidSelection = 251,
        PermissionDenied = 252,
        MissingVitalInformation = 253,
        /// <summary>
        /// Codes from 256 up do not fit in a byte, so the int underlying type is needed.
        /// </summary>
        Unknown = 255,
        RequestSpam = 256,
        NotAuthorized = 257
    }
}
