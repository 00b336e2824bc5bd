// Strongly typed access to the texts of SharedResource.resx, in the form that Visual Studio's
// ResXFileCodeGenerator writes. Add a text to the .resx and a property here together.

namespace SharedResources.Resources
{
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class SharedResource
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal SharedResource()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SharedResources.Resources.SharedResource", typeof(SharedResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DalviDex PI.
        /// </summary>
        public static string AppNamePI => ResourceManager.GetString("AppNamePI", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Authenticating....
        /// </summary>
        public static string Authenticating => ResourceManager.GetString("Authenticating", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Waiting for the YubiKey....
        /// </summary>
        public static string AwaitingYubiKeyAuthentication => ResourceManager.GetString("AwaitingYubiKeyAuthentication", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string ButtonCancel => ResourceManager.GetString("ButtonCancel", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Cancelling....
        /// </summary>
        public static string ButtonCancelling => ResourceManager.GetString("ButtonCancelling", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string ButtonClose => ResourceManager.GetString("ButtonClose", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Done.
        /// </summary>
        public static string ButtonDone => ResourceManager.GetString("ButtonDone", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string ButtonOk => ResourceManager.GetString("ButtonOk", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Upgrade.
        /// </summary>
        public static string ButtonUpgrade => ResourceManager.GetString("ButtonUpgrade", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Upgrade later.
        /// </summary>
        public static string ButtonUpgradeLater => ResourceManager.GetString("ButtonUpgradeLater", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Change log level.
        /// </summary>
        public static string ChangeLogLevelHeader => ResourceManager.GetString("ChangeLogLevelHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Choose how much the app writes to its log..
        /// </summary>
        public static string ChangeLogLevelText => ResourceManager.GetString("ChangeLogLevelText", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Checking firmware upgrade support....
        /// </summary>
        public static string CheckFirmwareUpgradeSupport => ResourceManager.GetString("CheckFirmwareUpgradeSupport", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Authenticating user....
        /// </summary>
        public static string CoreStatusAuthenticatingUser => ResourceManager.GetString("CoreStatusAuthenticatingUser", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Synchronizing....
        /// </summary>
        public static string CoreStatusSynchronizing => ResourceManager.GetString("CoreStatusSynchronizing", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Current log level.
        /// </summary>
        public static string CurrentLogLevel => ResourceManager.GetString("CurrentLogLevel", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Troubleshooting.
        /// </summary>
        public static string DropDownTroubleshooting => ResourceManager.GetString("DropDownTroubleshooting", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Time left: {0} min {1} s.
        /// </summary>
        public static string EstimateTimeRemaining => ResourceManager.GetString("EstimateTimeRemaining", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock did not answer in time..
        /// </summary>
        public static string ExceptionBluetoothCommandTimeout => ResourceManager.GetString("ExceptionBluetoothCommandTimeout", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not connect to the lock over Bluetooth..
        /// </summary>
        public static string ExceptionBluetoothConnectionFailed => ResourceManager.GetString("ExceptionBluetoothConnectionFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The Bluetooth connection to the lock was lost..
        /// </summary>
        public static string ExceptionBluetoothConnectionLost => ResourceManager.GetString("ExceptionBluetoothConnectionLost", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock did not report the result of the operation..
        /// </summary>
        public static string ExceptionBluetoothLockControlEventFailed => ResourceManager.GetString("ExceptionBluetoothLockControlEventFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock operation failed..
        /// </summary>
        public static string ExceptionBluetoothLockControlFailed => ResourceManager.GetString("ExceptionBluetoothLockControlFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Locking failed..
        /// </summary>
        public static string ExceptionBluetoothLockControlLockFailed => ResourceManager.GetString("ExceptionBluetoothLockControlLockFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Unlocking failed..
        /// </summary>
        public static string ExceptionBluetoothLockControlUnlockFailed => ResourceManager.GetString("ExceptionBluetoothLockControlUnlockFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not read from the lock..
        /// </summary>
        public static string ExceptionBluetoothReadFailed => ResourceManager.GetString("ExceptionBluetoothReadFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not send to the lock..
        /// </summary>
        public static string ExceptionBluetoothWriteFailed => ResourceManager.GetString("ExceptionBluetoothWriteFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The app is not registered..
        /// </summary>
        public static string ExceptionCoreIsNotRegistered => ResourceManager.GetString("ExceptionCoreIsNotRegistered", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The phone does not support the protocol of this lock..
        /// </summary>
        public static string ExceptionDeviceDontSupportLockProtocol => ResourceManager.GetString("ExceptionDeviceDontSupportLockProtocol", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The phone does not support the Bluetooth type of this lock..
        /// </summary>
        public static string ExceptionDeviceDontSupportLockTransport => ResourceManager.GetString("ExceptionDeviceDontSupportLockTransport", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The device is not valid..
        /// </summary>
        public static string ExceptionDeviceNotValid => ResourceManager.GetString("ExceptionDeviceNotValid", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The app has not been given the permissions it needs..
        /// </summary>
        public static string ExceptionDevicePermissionsNotGranted => ResourceManager.GetString("ExceptionDevicePermissionsNotGranted", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not set the lock in upgrade mode..
        /// </summary>
        public static string ExceptionFailedSettingBootMode => ResourceManager.GetString("ExceptionFailedSettingBootMode", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not read the YubiKey..
        /// </summary>
        public static string ExceptionFailedToReadYubiKey => ResourceManager.GetString("ExceptionFailedToReadYubiKey", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The firmware upgrade failed..
        /// </summary>
        public static string ExceptionFirmwareUpgradeFailed => ResourceManager.GetString("ExceptionFirmwareUpgradeFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to This function is not supported..
        /// </summary>
        public static string ExceptionFunctionNotSupported => ResourceManager.GetString("ExceptionFunctionNotSupported", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not create the report..
        /// </summary>
        public static string ExceptionGenerateReportFailed => ResourceManager.GetString("ExceptionGenerateReportFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The app has not finished starting..
        /// </summary>
        public static string ExceptionInitNotCompleted => ResourceManager.GetString("ExceptionInitNotCompleted", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not install the block list in the lock..
        /// </summary>
        public static string ExceptionInstallBlacklistFailed => ResourceManager.GetString("ExceptionInstallBlacklistFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Licence registration failed..
        /// </summary>
        public static string ExceptionLicenseRegistrationFailed => ResourceManager.GetString("ExceptionLicenseRegistrationFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The link is broken..
        /// </summary>
        public static string ExceptionLinkBroken => ResourceManager.GetString("ExceptionLinkBroken", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock could not be found..
        /// </summary>
        public static string ExceptionLockIsMissing => ResourceManager.GetString("ExceptionLockIsMissing", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You do not have permission to operate this lock..
        /// </summary>
        public static string ExceptionLockOperationPermissionMissing => ResourceManager.GetString("ExceptionLockOperationPermissionMissing", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Login failed..
        /// </summary>
        public static string ExceptionLoginFailed => ResourceManager.GetString("ExceptionLoginFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You must be online to log in..
        /// </summary>
        public static string ExceptionLoginOnlineIsRequired => ResourceManager.GetString("ExceptionLoginOnlineIsRequired", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You must be online to log in with single sign-on..
        /// </summary>
        public static string ExceptionLoginOnlineIsRequiredForSaml => ResourceManager.GetString("ExceptionLoginOnlineIsRequiredForSaml", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You must be online to log in with SITHS..
        /// </summary>
        public static string ExceptionLoginOnlineIsRequiredForSiths => ResourceManager.GetString("ExceptionLoginOnlineIsRequiredForSiths", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You must be online to log in with a YubiKey..
        /// </summary>
        public static string ExceptionLoginOnlineIsRequiredForYubiKey => ResourceManager.GetString("ExceptionLoginOnlineIsRequiredForYubiKey", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You do not have access to this lock..
        /// </summary>
        public static string ExceptionMissingAccess => ResourceManager.GetString("ExceptionMissingAccess", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The Bluetooth address of the phone is missing..
        /// </summary>
        public static string ExceptionMissingLocalBluetoothAddress => ResourceManager.GetString("ExceptionMissingLocalBluetoothAddress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The saved session has no encryption key..
        /// </summary>
        public static string ExceptionMissingSuspensionEncryptionKey => ResourceManager.GetString("ExceptionMissingSuspensionEncryptionKey", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The saved session data is missing..
        /// </summary>
        public static string ExceptionMissingSuspensionRecoveryData => ResourceManager.GetString("ExceptionMissingSuspensionRecoveryData", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The saved session has no time stamp..
        /// </summary>
        public static string ExceptionMissingSuspensionTimestamp => ResourceManager.GetString("ExceptionMissingSuspensionTimestamp", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Vital information is missing..
        /// </summary>
        public static string ExceptionMissingVitalInformation => ResourceManager.GetString("ExceptionMissingVitalInformation", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to NFC is not available on this phone..
        /// </summary>
        public static string ExceptionNFCNotAvailable => ResourceManager.GetString("ExceptionNFCNotAvailable", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to No client is selected..
        /// </summary>
        public static string ExceptionNoSelectedClient => ResourceManager.GetString("ExceptionNoSelectedClient", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The new passwords do not match..
        /// </summary>
        public static string ExceptionPasswordMissmatch => ResourceManager.GetString("ExceptionPasswordMissmatch", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The phone does not belong to an organisation..
        /// </summary>
        public static string ExceptionPhoneNotInOrganisation => ResourceManager.GetString("ExceptionPhoneNotInOrganisation", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The user does not belong to an organisation..
        /// </summary>
        public static string ExceptionResourceHasNoOrganization => ResourceManager.GetString("ExceptionResourceHasNoOrganization", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You are not logged in..
        /// </summary>
        public static string ExceptionResourceNotLoggedIn => ResourceManager.GetString("ExceptionResourceNotLoggedIn", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not contact the server..
        /// </summary>
        public static string ExceptionServerContactFailed => ResourceManager.GetString("ExceptionServerContactFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The server did not answer in time..
        /// </summary>
        public static string ExceptionServerTimeout => ResourceManager.GetString("ExceptionServerTimeout", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The server is being upgraded. Please try again later..
        /// </summary>
        public static string ExceptionServerUpgradeInProgress => ResourceManager.GetString("ExceptionServerUpgradeInProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The certificate of the server could not be verified..
        /// </summary>
        public static string ExceptionSSLCertificateError => ResourceManager.GetString("ExceptionSSLCertificateError", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not access the storage of the phone..
        /// </summary>
        public static string ExceptionStorageAccessFailed => ResourceManager.GetString("ExceptionStorageAccessFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The saved session has expired. Please log in again..
        /// </summary>
        public static string ExceptionSuspensionExpired => ResourceManager.GetString("ExceptionSuspensionExpired", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The login in the other app did not match..
        /// </summary>
        public static string ExceptionThirdPartyAuthenticationInconsistency => ResourceManager.GetString("ExceptionThirdPartyAuthenticationInconsistency", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The login in the other app took too long..
        /// </summary>
        public static string ExceptionThirdPartyAuthenticationTimeout => ResourceManager.GetString("ExceptionThirdPartyAuthenticationTimeout", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The token is not valid..
        /// </summary>
        public static string ExceptionTokenIsInvalid => ResourceManager.GetString("ExceptionTokenIsInvalid", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Unknown Bluetooth error..
        /// </summary>
        public static string ExceptionUnknownBluetoothError => ResourceManager.GetString("ExceptionUnknownBluetoothError", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to An unknown server error occurred..
        /// </summary>
        public static string ExceptionUnknownServerErrorOccured => ResourceManager.GetString("ExceptionUnknownServerErrorOccured", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Wrong password..
        /// </summary>
        public static string ExceptionWrongPassword => ResourceManager.GetString("ExceptionWrongPassword", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Wrong username or password..
        /// </summary>
        public static string ExceptionWrongUsernameOrPassword => ResourceManager.GetString("ExceptionWrongUsernameOrPassword", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Finishing....
        /// </summary>
        public static string Finalizing => ResourceManager.GetString("Finalizing", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Locking....
        /// </summary>
        public static string Locking => ResourceManager.GetString("Locking", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Transferring firmware to the lock....
        /// </summary>
        public static string OngoingFirmwareUpgradeDataTransfer => ResourceManager.GetString("OngoingFirmwareUpgradeDataTransfer", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Done.
        /// </summary>
        public static string OperationSuccess => ResourceManager.GetString("OperationSuccess", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Preparing the firmware upgrade....
        /// </summary>
        public static string PreparingForFirmwareUpgrade => ResourceManager.GetString("PreparingForFirmwareUpgrade", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Registering....
        /// </summary>
        public static string Registrating => ResourceManager.GetString("Registrating", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Setting the lock in upgrade mode....
        /// </summary>
        public static string SettingBootMode => ResourceManager.GetString("SettingBootMode", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Starting the firmware transfer....
        /// </summary>
        public static string StartingFirmwareUpgradeDataTransfer => ResourceManager.GetString("StartingFirmwareUpgradeDataTransfer", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Syncing with the server....
        /// </summary>
        public static string SyncingWithServer => ResourceManager.GetString("SyncingWithServer", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Estimated time:.
        /// </summary>
        public static string SyncingWithServerTimeLeft => ResourceManager.GetString("SyncingWithServerTimeLeft", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Aborting....
        /// </summary>
        public static string TextAborting => ResourceManager.GetString("TextAborting", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Last access sync.
        /// </summary>
        public static string TextAboutAccessSyncTime => ResourceManager.GetString("TextAboutAccessSyncTime", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Advanced.
        /// </summary>
        public static string TextAboutAdvanced => ResourceManager.GetString("TextAboutAdvanced", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to App version.
        /// </summary>
        public static string TextAboutAppVersion => ResourceManager.GetString("TextAboutAppVersion", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Cache valid until.
        /// </summary>
        public static string TextAboutCacheValidTo => ResourceManager.GetString("TextAboutCacheValidTo", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Core version.
        /// </summary>
        public static string TextAboutCoreVersion => ResourceManager.GetString("TextAboutCoreVersion", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Customer.
        /// </summary>
        public static string TextAboutCustomer => ResourceManager.GetString("TextAboutCustomer", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Device ID.
        /// </summary>
        public static string TextAboutDeviceID => ResourceManager.GetString("TextAboutDeviceID", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Identifier.
        /// </summary>
        public static string TextAboutIdentifier => ResourceManager.GetString("TextAboutIdentifier", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Installed from.
        /// </summary>
        public static string TextAboutInstalledFrom => ResourceManager.GetString("TextAboutInstalledFrom", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Last known server time.
        /// </summary>
        public static string TextAboutLastKnownServerTime => ResourceManager.GetString("TextAboutLastKnownServerTime", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to about {0} minutes.
        /// </summary>
        public static string TextAboutMinutes => ResourceManager.GetString("TextAboutMinutes", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Organisation.
        /// </summary>
        public static string TextAboutOrganization => ResourceManager.GetString("TextAboutOrganization", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Registered phone name.
        /// </summary>
        public static string TextAboutRegisteredPhonename => ResourceManager.GetString("TextAboutRegisteredPhonename", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Registered phone number.
        /// </summary>
        public static string TextAboutRegisteredPhonenumber => ResourceManager.GetString("TextAboutRegisteredPhonenumber", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Screen lock delay.
        /// </summary>
        public static string TextAboutScreenlock => ResourceManager.GetString("TextAboutScreenlock", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Server software.
        /// </summary>
        public static string TextAboutServerSoftware => ResourceManager.GetString("TextAboutServerSoftware", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Server version.
        /// </summary>
        public static string TextAboutServerVersion => ResourceManager.GetString("TextAboutServerVersion", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Last data sync.
        /// </summary>
        public static string TextAboutSyncTime => ResourceManager.GetString("TextAboutSyncTime", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to About.
        /// </summary>
        public static string TextAppInfoAbout => ResourceManager.GetString("TextAppInfoAbout", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock battery is almost empty..
        /// </summary>
        public static string TextAppInfoBatteryAcute => ResourceManager.GetString("TextAppInfoBatteryAcute", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock battery level is critical..
        /// </summary>
        public static string TextAppInfoBatteryCritical => ResourceManager.GetString("TextAppInfoBatteryCritical", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock battery level is normal..
        /// </summary>
        public static string TextAppInfoBatteryNormal => ResourceManager.GetString("TextAppInfoBatteryNormal", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Make sure that the lock battery is replaced soon..
        /// </summary>
        public static string TextAppInfoMakeSureToReplaceBattery => ResourceManager.GetString("TextAppInfoMakeSureToReplaceBattery", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Update the app.
        /// </summary>
        public static string TextAppInfoUpgrade => ResourceManager.GetString("TextAppInfoUpgrade", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to A new version of the app is available..
        /// </summary>
        public static string TextAppInfoUpgradeDesc => ResourceManager.GetString("TextAppInfoUpgradeDesc", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Ready for login.
        /// </summary>
        public static string TextAppIsReadyForLogin => ResourceManager.GetString("TextAppIsReadyForLogin", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The screen lock time has run out. Please log in again..
        /// </summary>
        public static string TextAppScreenLockTimerExpired => ResourceManager.GetString("TextAppScreenLockTimerExpired", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Tap Upgrade to install the new version..
        /// </summary>
        public static string TextAppUpgradeInstructions => ResourceManager.GetString("TextAppUpgradeInstructions", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Automatic date and time must be turned on in the phone settings..
        /// </summary>
        public static string TextAutomaticTimeMustBeEnabled => ResourceManager.GetString("TextAutomaticTimeMustBeEnabled", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Available for download.
        /// </summary>
        public static string TextAvailableForDownload => ResourceManager.GetString("TextAvailableForDownload", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to New firmware has been sent to the lock. Do you want to install it now?.
        /// </summary>
        public static string TextB3FotaApplyFirmwareQuestionMessage => ResourceManager.GetString("TextB3FotaApplyFirmwareQuestionMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to New lock firmware.
        /// </summary>
        public static string TextB3FotaApplyFirmwareQuestionTitle => ResourceManager.GetString("TextB3FotaApplyFirmwareQuestionTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Firmware installed.
        /// </summary>
        public static string TextB3FotaFirmwareAppliedSuccessfullyHeader => ResourceManager.GetString("TextB3FotaFirmwareAppliedSuccessfullyHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The new firmware has been installed in the lock..
        /// </summary>
        public static string TextB3FotaFirmwareAppliedSuccessfullyMessage => ResourceManager.GetString("TextB3FotaFirmwareAppliedSuccessfullyMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Waiting for the background update to finish....
        /// </summary>
        public static string TextBackgroundUpdateOngoing => ResourceManager.GetString("TextBackgroundUpdateOngoing", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Battery changed.
        /// </summary>
        public static string TextBatteryChangeDoneHeader => ResourceManager.GetString("TextBatteryChangeDoneHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The battery change has been registered..
        /// </summary>
        public static string TextBatteryChangeDoneMessage => ResourceManager.GetString("TextBatteryChangeDoneMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Bluetooth address.
        /// </summary>
        public static string TextBluetoothAddress => ResourceManager.GetString("TextBluetoothAddress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Bluetooth communication failed.
        /// </summary>
        public static string TextBluetoothCommunicationFailedRetry => ResourceManager.GetString("TextBluetoothCommunicationFailedRetry", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Bluetooth is not turned on..
        /// </summary>
        public static string TextBluetoothNotEnabled => ResourceManager.GetString("TextBluetoothNotEnabled", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Turn on Bluetooth on the phone to use the locks..
        /// </summary>
        public static string TextBluetoothNotEnabledMessage => ResourceManager.GetString("TextBluetoothNotEnabledMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Bluetooth is off.
        /// </summary>
        public static string TextBluetoothNotEnabledTitle => ResourceManager.GetString("TextBluetoothNotEnabledTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string TextCancel => ResourceManager.GetString("TextCancel", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Checking for app updates....
        /// </summary>
        public static string TextCheckingForAppUpdates => ResourceManager.GetString("TextCheckingForAppUpdates", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Registering arrival at.
        /// </summary>
        public static string TextClientArriveInProgress => ResourceManager.GetString("TextClientArriveInProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Arrive.
        /// </summary>
        public static string TextClientArriveOp => ResourceManager.GetString("TextClientArriveOp", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Bluetooth tag.
        /// </summary>
        public static string TextClientBluetoothTag => ResourceManager.GetString("TextClientBluetoothTag", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to has no locks or devices..
        /// </summary>
        public static string TextClientDoesNotHaveAnyDevices => ResourceManager.GetString("TextClientDoesNotHaveAnyDevices", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Registering departure from.
        /// </summary>
        public static string TextClientLeaveInProgress => ResourceManager.GetString("TextClientLeaveInProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Leave.
        /// </summary>
        public static string TextClientLeaveOp => ResourceManager.GetString("TextClientLeaveOp", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Door lock.
        /// </summary>
        public static string TextClientLock => ResourceManager.GetString("TextClientLock", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Locking the door of.
        /// </summary>
        public static string TextClientLockingInProgress => ResourceManager.GetString("TextClientLockingInProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Client locks.
        /// </summary>
        public static string TextClientLocks => ResourceManager.GetString("TextClientLocks", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The message has already been deleted..
        /// </summary>
        public static string TextClientMessageAlreadyDeleted => ResourceManager.GetString("TextClientMessageAlreadyDeleted", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Location locks.
        /// </summary>
        public static string TextClientPlaceLock => ResourceManager.GetString("TextClientPlaceLock", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Unlocking the door of.
        /// </summary>
        public static string TextClientUnlockingInProgress => ResourceManager.GetString("TextClientUnlockingInProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string TextClose => ResourceManager.GetString("TextClose", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Connecting again....
        /// </summary>
        public static string TextConnectingAgain => ResourceManager.GetString("TextConnectingAgain", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Connecting to the lock....
        /// </summary>
        public static string TextConnectingToLock => ResourceManager.GetString("TextConnectingToLock", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Connection failed.
        /// </summary>
        public static string TextConnectionFailed => ResourceManager.GetString("TextConnectionFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Continue.
        /// </summary>
        public static string TextContinue => ResourceManager.GetString("TextContinue", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Continue exercising?.
        /// </summary>
        public static string TextContinueDepassivationHeader => ResourceManager.GetString("TextContinueDepassivationHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The battery needs more exercise. Do you want to continue?.
        /// </summary>
        public static string TextContinueDepassivationQuestion => ResourceManager.GetString("TextContinueDepassivationQuestion", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not find the other phone..
        /// </summary>
        public static string TextCouldNotFindAFriend => ResourceManager.GetString("TextCouldNotFindAFriend", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Critical firmware upgrade.
        /// </summary>
        public static string TextCriticalFirmwareUpgrade => ResourceManager.GetString("TextCriticalFirmwareUpgrade", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock battery is too low for a firmware upgrade..
        /// </summary>
        public static string TextDeviceBatteryToLowForFirmwareUpgradeDescription => ResourceManager.GetString("TextDeviceBatteryToLowForFirmwareUpgradeDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The phone has no connection to Renrito Care..
        /// </summary>
        public static string TextDeviceMissingConnectionToRenritoCare => ResourceManager.GetString("TextDeviceMissingConnectionToRenritoCare", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Do it now.
        /// </summary>
        public static string TextDoTest => ResourceManager.GetString("TextDoTest", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Downloaded.
        /// </summary>
        public static string TextDownloaded => ResourceManager.GetString("TextDownloaded", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Downloading client messages....
        /// </summary>
        public static string TextDownloadingClientMessages => ResourceManager.GetString("TextDownloadingClientMessages", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Downloading lock access schedules....
        /// </summary>
        public static string TextDownloadingLockAccessSchedules => ResourceManager.GetString("TextDownloadingLockAccessSchedules", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Downloading lock status....
        /// </summary>
        public static string TextDownloadingLockStatus => ResourceManager.GetString("TextDownloadingLockStatus", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Downloading lock upgrades....
        /// </summary>
        public static string TextDownloadingLockUpgrades => ResourceManager.GetString("TextDownloadingLockUpgrades", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Downloading settings from Renrito Care....
        /// </summary>
        public static string TextDownloadingSettingsFromCare => ResourceManager.GetString("TextDownloadingSettingsFromCare", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock battery may have lost power from resting. Exercising it can bring the power back. Do you want to do it now?.
        /// </summary>
        public static string TextDoYouWantExerciseBattery => ResourceManager.GetString("TextDoYouWantExerciseBattery", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Exercise the battery?.
        /// </summary>
        public static string TextDoYouWantExerciseBatteryTitle => ResourceManager.GetString("TextDoYouWantExerciseBatteryTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string TextError => ResourceManager.GetString("TextError", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Exercise battery.
        /// </summary>
        public static string TextExerciseBattery => ResourceManager.GetString("TextExerciseBattery", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Exercising the battery...{0}Round {1} of {2}{0}Battery value: {3}.
        /// </summary>
        public static string TextExercisingBattery => ResourceManager.GetString("TextExercisingBattery", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The app {0} is not installed..
        /// </summary>
        public static string TextExternalAppMissing => ResourceManager.GetString("TextExternalAppMissing", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Factory reset in progress....
        /// </summary>
        public static string TextFactoryResetInProgress => ResourceManager.GetString("TextFactoryResetInProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Failed to connect..
        /// </summary>
        public static string TextFailedToConnect => ResourceManager.GetString("TextFailedToConnect", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock has new firmware and is ready to use..
        /// </summary>
        public static string TextFirmwareUpgradeCompletedDescription => ResourceManager.GetString("TextFirmwareUpgradeCompletedDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Upgrade complete.
        /// </summary>
        public static string TextFirmwareUpgradeCompletedHeader => ResourceManager.GetString("TextFirmwareUpgradeCompletedHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to If the lock stops responding during the upgrade, it must be restarted by disconnecting its battery..
        /// </summary>
        public static string TextFirmwareUpgradeConfirmBatteryDisconnectionDescriptionPart1 => ResourceManager.GetString("TextFirmwareUpgradeConfirmBatteryDisconnectionDescriptionPart1", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Only continue if you can reach the lock battery..
        /// </summary>
        public static string TextFirmwareUpgradeConfirmBatteryDisconnectionDescriptionPart2 => ResourceManager.GetString("TextFirmwareUpgradeConfirmBatteryDisconnectionDescriptionPart2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to If the lock stops responding.
        /// </summary>
        public static string TextFirmwareUpgradeConfirmBatteryDisconnectionHeader => ResourceManager.GetString("TextFirmwareUpgradeConfirmBatteryDisconnectionHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Keep the phone close to the lock. The upgrade takes.
        /// </summary>
        public static string TextFirmwareUpgradeConfirmUpgradeDescriptionPart1 => ResourceManager.GetString("TextFirmwareUpgradeConfirmUpgradeDescriptionPart1", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Do not close the app until the upgrade is finished..
        /// </summary>
        public static string TextFirmwareUpgradeConfirmUpgradeDescriptionPart2 => ResourceManager.GetString("TextFirmwareUpgradeConfirmUpgradeDescriptionPart2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Stay in DalviDex PI until the upgrade is finished..
        /// </summary>
        public static string TextFirmwareUpgradeConfirmUpgradeDescriptionPIPart2 => ResourceManager.GetString("TextFirmwareUpgradeConfirmUpgradeDescriptionPIPart2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Start the upgrade.
        /// </summary>
        public static string TextFirmwareUpgradeConfirmUpgradeHeader => ResourceManager.GetString("TextFirmwareUpgradeConfirmUpgradeHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Look at the button on the lock. Which light does it show?.
        /// </summary>
        public static string TextFirmwareUpgradeFailedDescription => ResourceManager.GetString("TextFirmwareUpgradeFailedDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock did not respond.
        /// </summary>
        public static string TextFirmwareUpgradeFailedHeader => ResourceManager.GetString("TextFirmwareUpgradeFailedHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Lock and unlock the lock below to check that it works..
        /// </summary>
        public static string TextFirmwareUpgradeGenericTestLockDescription => ResourceManager.GetString("TextFirmwareUpgradeGenericTestLockDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Test the lock.
        /// </summary>
        public static string TextFirmwareUpgradeGenericTestLockHeader => ResourceManager.GetString("TextFirmwareUpgradeGenericTestLockHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock could not be upgraded and must be checked by a locksmith..
        /// </summary>
        public static string TextFirmwareUpgradeLocksmithNeededDescription => ResourceManager.GetString("TextFirmwareUpgradeLocksmithNeededDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Contact your locksmith and give the serial number of the lock..
        /// </summary>
        public static string TextFirmwareUpgradeLocksmithNeededDescription2 => ResourceManager.GetString("TextFirmwareUpgradeLocksmithNeededDescription2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Locksmith needed.
        /// </summary>
        public static string TextFirmwareUpgradeLocksmithNeededHeader => ResourceManager.GetString("TextFirmwareUpgradeLocksmithNeededHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You have no access to this lock, so it could not be tested after the upgrade..
        /// </summary>
        public static string TextFirmwareUpgradeMissingAccess => ResourceManager.GetString("TextFirmwareUpgradeMissingAccess", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock needs a firmware upgrade. It takes.
        /// </summary>
        public static string TextFirmwareUpgradeNeededDescriptionPart1 => ResourceManager.GetString("TextFirmwareUpgradeNeededDescriptionPart1", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to and the lock cannot be used in the meantime. Do you want to upgrade now?.
        /// </summary>
        public static string TextFirmwareUpgradeNeededDescriptionPart2 => ResourceManager.GetString("TextFirmwareUpgradeNeededDescriptionPart2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Firmware upgrade needed.
        /// </summary>
        public static string TextFirmwareUpgradeNeededHeader => ResourceManager.GetString("TextFirmwareUpgradeNeededHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to No critical firmware upgrade was found for this lock..
        /// </summary>
        public static string TextFirmwareUpgradeNoCriticalFirmwareFound => ResourceManager.GetString("TextFirmwareUpgradeNoCriticalFirmwareFound", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Upgrade now.
        /// </summary>
        public static string TextFirmwareUpgradeNowButton => ResourceManager.GetString("TextFirmwareUpgradeNowButton", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Connecting to the lock. Keep the phone close to the lock..
        /// </summary>
        public static string TextFirmwareUpgradePrepareUpgradeDescription => ResourceManager.GetString("TextFirmwareUpgradePrepareUpgradeDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Preparing the upgrade.
        /// </summary>
        public static string TextFirmwareUpgradePrepareUpgradeHeader => ResourceManager.GetString("TextFirmwareUpgradePrepareUpgradeHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Press the button on the lock so that it restarts for the upgrade..
        /// </summary>
        public static string TextFirmwareUpgradePressButtonDescription => ResourceManager.GetString("TextFirmwareUpgradePressButtonDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Press the lock button.
        /// </summary>
        public static string TextFirmwareUpgradePressButtonHeader => ResourceManager.GetString("TextFirmwareUpgradePressButtonHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock answered after the restart..
        /// </summary>
        public static string TextFirmwareUpgradeRebootedLockDescription1 => ResourceManager.GetString("TextFirmwareUpgradeRebootedLockDescription1", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Tap Upgrade now to continue the upgrade..
        /// </summary>
        public static string TextFirmwareUpgradeRebootedLockDescription2 => ResourceManager.GetString("TextFirmwareUpgradeRebootedLockDescription2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock has restarted.
        /// </summary>
        public static string TextFirmwareUpgradeRebootedLockHeader => ResourceManager.GetString("TextFirmwareUpgradeRebootedLockHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock is restarted.
        /// </summary>
        public static string TextFirmwareUpgradeRebootLockCompleteButton => ResourceManager.GetString("TextFirmwareUpgradeRebootLockCompleteButton", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Disconnect the lock battery, wait a few seconds and connect it again..
        /// </summary>
        public static string TextFirmwareUpgradeRebootLockDescription => ResourceManager.GetString("TextFirmwareUpgradeRebootLockDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Restart the lock.
        /// </summary>
        public static string TextFirmwareUpgradeRebootLockHeader => ResourceManager.GetString("TextFirmwareUpgradeRebootLockHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Disconnect the lock battery and wait 10 seconds..
        /// </summary>
        public static string TextFirmwareUpgradeRebootLockWhenInTroubleDescription1 => ResourceManager.GetString("TextFirmwareUpgradeRebootLockWhenInTroubleDescription1", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Connect the battery again and tap Done..
        /// </summary>
        public static string TextFirmwareUpgradeRebootLockWhenInTroubleDescription2 => ResourceManager.GetString("TextFirmwareUpgradeRebootLockWhenInTroubleDescription2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Restart the lock if it does not respond.
        /// </summary>
        public static string TextFirmwareUpgradeRebootLockWhenInTroubleHeader => ResourceManager.GetString("TextFirmwareUpgradeRebootLockWhenInTroubleHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock may still be restarting..
        /// </summary>
        public static string TextFirmwareUpgradeTestLockFailedDescription1 => ResourceManager.GetString("TextFirmwareUpgradeTestLockFailedDescription1", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Wait a moment and tap Retry..
        /// </summary>
        public static string TextFirmwareUpgradeTestLockFailedDescription2 => ResourceManager.GetString("TextFirmwareUpgradeTestLockFailedDescription2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not reach the lock.
        /// </summary>
        public static string TextFirmwareUpgradeTestLockFailedHeader => ResourceManager.GetString("TextFirmwareUpgradeTestLockFailedHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Test the lock by locking and unlocking it below..
        /// </summary>
        public static string TextFirmwareUpgradeTransferCompleteDescription => ResourceManager.GetString("TextFirmwareUpgradeTransferCompleteDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Transfer complete.
        /// </summary>
        public static string TextFirmwareUpgradeTransferCompleteHeader => ResourceManager.GetString("TextFirmwareUpgradeTransferCompleteHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Calculating time left....
        /// </summary>
        public static string TextFirmwareUpgradeTransferingCalculatingTimeLeft => ResourceManager.GetString("TextFirmwareUpgradeTransferingCalculatingTimeLeft", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The new firmware is being sent to the lock. Keep the phone close to the lock and do not close the app..
        /// </summary>
        public static string TextFirmwareUpgradeTransferingDescription => ResourceManager.GetString("TextFirmwareUpgradeTransferingDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Upgrading the lock.
        /// </summary>
        public static string TextFirmwareUpgradeTransferingHeader => ResourceManager.GetString("TextFirmwareUpgradeTransferingHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to About {0} min left ({1}% done).
        /// </summary>
        public static string TextFirmwareUpgradeTransferingTimeLeftMin => ResourceManager.GetString("TextFirmwareUpgradeTransferingTimeLeftMin", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to About {0} s left ({1}% done).
        /// </summary>
        public static string TextFirmwareUpgradeTransferingTimeLeftSec => ResourceManager.GetString("TextFirmwareUpgradeTransferingTimeLeftSec", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The firmware upgrade cannot be started..
        /// </summary>
        public static string TextFirmwareUpgradeUnableToStart => ResourceManager.GetString("TextFirmwareUpgradeUnableToStart", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Connecting to the lock to check the upgrade....
        /// </summary>
        public static string TextFirmwareUpgradeVerifyLockDescription => ResourceManager.GetString("TextFirmwareUpgradeVerifyLockDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Checking the lock.
        /// </summary>
        public static string TextFirmwareUpgradeVerifyLockHeader => ResourceManager.GetString("TextFirmwareUpgradeVerifyLockHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Press the button on the lock to wake it up..
        /// </summary>
        public static string TextFirmwareUpgradeWakeLockDescription => ResourceManager.GetString("TextFirmwareUpgradeWakeLockDescription", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Press the button on the lock again to wake it up..
        /// </summary>
        public static string TextFirmwareUpgradeWakeLockDescription2 => ResourceManager.GetString("TextFirmwareUpgradeWakeLockDescription2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Wake up the lock.
        /// </summary>
        public static string TextFirmwareUpgradeWakeLockHeader => ResourceManager.GetString("TextFirmwareUpgradeWakeLockHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Flash.
        /// </summary>
        public static string TextFlash => ResourceManager.GetString("TextFlash", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Reason:.
        /// </summary>
        public static string TextGenericReason => ResourceManager.GetString("TextGenericReason", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string TextGenericUnknown => ResourceManager.GetString("TextGenericUnknown", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Could not find the address on the map..
        /// </summary>
        public static string TextGeoCodingLocationFailed => ResourceManager.GetString("TextGeoCodingLocationFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Getting the access list from the server....
        /// </summary>
        public static string TextGettingAccessListFromServer => ResourceManager.GetString("TextGettingAccessListFromServer", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Getting a one-time code from the server....
        /// </summary>
        public static string TextGettingOnlinePassthru => ResourceManager.GetString("TextGettingOnlinePassthru", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Getting the planning from the server....
        /// </summary>
        public static string TextGettingPlanningFromServer => ResourceManager.GetString("TextGettingPlanningFromServer", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Go to settings.
        /// </summary>
        public static string TextGoToSetting => ResourceManager.GetString("TextGoToSetting", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Help a friend.
        /// </summary>
        public static string TextHelpAFriend => ResourceManager.GetString("TextHelpAFriend", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Some phones cannot read their own Bluetooth address, which is needed to register the app..
        /// </summary>
        public static string TextHelpAFriendLine1 => ResourceManager.GetString("TextHelpAFriendLine1", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Choose Help a friend to give a colleague's phone its address. Keep the two phones close together..
        /// </summary>
        public static string TextHelpAFriendLine2 => ResourceManager.GetString("TextHelpAFriendLine2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to This phone needs help to find its Bluetooth address. On another phone with DalviDex PI, open the menu and choose Help a friend..
        /// </summary>
        public static string TextHelpAFriendOtherDevice => ResourceManager.GetString("TextHelpAFriendOtherDevice", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to How to use DalviDex PI.
        /// </summary>
        public static string TextHowToUse => ResourceManager.GetString("TextHowToUse", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to If you get an error message.
        /// </summary>
        public static string TextIfYouReceiveAnErrorMessage => ResourceManager.GetString("TextIfYouReceiveAnErrorMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Information.
        /// </summary>
        public static string TextInfo => ResourceManager.GetString("TextInfo", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Preparing the firmware transfer....
        /// </summary>
        public static string TextInitializationCompletedPreparingFirmwareTransfer => ResourceManager.GetString("TextInitializationCompletedPreparingFirmwareTransfer", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Instruction video.
        /// </summary>
        public static string TextInstructionVideo => ResourceManager.GetString("TextInstructionVideo", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Instruction videos.
        /// </summary>
        public static string TextInstructionVideos => ResourceManager.GetString("TextInstructionVideos", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Registering battery change....
        /// </summary>
        public static string TextIntentStatusChangeBattery => ResourceManager.GetString("TextIntentStatusChangeBattery", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Checking locks....
        /// </summary>
        public static string TextIntentStatusCheckLock => ResourceManager.GetString("TextIntentStatusCheckLock", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Getting app information....
        /// </summary>
        public static string TextIntentStatusGetCoreInformation => ResourceManager.GetString("TextIntentStatusGetCoreInformation", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Getting clients....
        /// </summary>
        public static string TextIntentStatusGetCustomers => ResourceManager.GetString("TextIntentStatusGetCustomers", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Logging in....
        /// </summary>
        public static string TextIntentStatusLogin => ResourceManager.GetString("TextIntentStatusLogin", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Operating the lock....
        /// </summary>
        public static string TextIntentStatusOperateDevice => ResourceManager.GetString("TextIntentStatusOperateDevice", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Searching for devices....
        /// </summary>
        public static string TextIntentStatusSearchDevice => ResourceManager.GetString("TextIntentStatusSearchDevice", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Key safe.
        /// </summary>
        public static string TextKeySafe => ResourceManager.GetString("TextKeySafe", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Knock on the lock to wake it up.
        /// </summary>
        public static string TextKnockToWakeupDevice => ResourceManager.GetString("TextKnockToWakeupDevice", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Later.
        /// </summary>
        public static string TextLater => ResourceManager.GetString("TextLater", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Position updated {0}.
        /// </summary>
        public static string TextLatestPositionUpdateSince => ResourceManager.GetString("TextLatestPositionUpdateSince", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Loading the current work shift....
        /// </summary>
        public static string TextLoadingCurrentWorkshift => ResourceManager.GetString("TextLoadingCurrentWorkshift", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Locking.
        /// </summary>
        public static string TextLocationLockingInProgress => ResourceManager.GetString("TextLocationLockingInProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Location locks.
        /// </summary>
        public static string TextLocationLocks => ResourceManager.GetString("TextLocationLocks", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The location was not found..
        /// </summary>
        public static string TextLocationNotFound => ResourceManager.GetString("TextLocationNotFound", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Unlocking.
        /// </summary>
        public static string TextLocationUnlockingInProgress => ResourceManager.GetString("TextLocationUnlockingInProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Access denied: the time of the phone could not be verified..
        /// </summary>
        public static string TextLockAccessDeniedByNoTimeCheck => ResourceManager.GetString("TextLockAccessDeniedByNoTimeCheck", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Access denied: the access schedule does not allow this lock now..
        /// </summary>
        public static string TextLockAccessDeniedBySchedule => ResourceManager.GetString("TextLockAccessDeniedBySchedule", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Green or red.
        /// </summary>
        public static string TextLockButtonGreenOrRed => ResourceManager.GetString("TextLockButtonGreenOrRed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to No light.
        /// </summary>
        public static string TextLockButtonNoLight => ResourceManager.GetString("TextLockButtonNoLight", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Steady light.
        /// </summary>
        public static string TextLockButtonSolidLight => ResourceManager.GetString("TextLockButtonSolidLight", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to I don't know.
        /// </summary>
        public static string TextLockButtonUnknownLight => ResourceManager.GetString("TextLockButtonUnknownLight", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock must be calibrated by hand..
        /// </summary>
        public static string TextLockCalibrationManualNeeded => ResourceManager.GetString("TextLockCalibrationManualNeeded", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Lock battery empty.
        /// </summary>
        public static string TextLockDischargedHeader => ResourceManager.GetString("TextLockDischargedHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to One or more locks have an empty battery and can no longer be operated. Have the battery replaced..
        /// </summary>
        public static string TextLockDischargedMessage => ResourceManager.GetString("TextLockDischargedMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Lock blocked in {0} days.
        /// </summary>
        public static string TextLockDischargedWarningHeaderDays => ResourceManager.GetString("TextLockDischargedWarningHeaderDays", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Lock blocked in {0} hours.
        /// </summary>
        public static string TextLockDischargedWarningHeaderHours => ResourceManager.GetString("TextLockDischargedWarningHeaderHours", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock battery is almost empty. In {0} days the lock can no longer be operated. Have the battery replaced..
        /// </summary>
        public static string TextLockDischargedWarningMessageDays => ResourceManager.GetString("TextLockDischargedWarningMessageDays", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock battery is almost empty. In {0} hours the lock can no longer be operated. Have the battery replaced..
        /// </summary>
        public static string TextLockDischargedWarningMessageHours => ResourceManager.GetString("TextLockDischargedWarningMessageHours", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The phone could not communicate with the lock..
        /// </summary>
        public static string TextLockOperationTroubleshootingMessageLine1 => ResourceManager.GetString("TextLockOperationTroubleshootingMessageLine1", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to - Stand close to the lock..
        /// </summary>
        public static string TextLockOperationTroubleshootingMessageLine2 => ResourceManager.GetString("TextLockOperationTroubleshootingMessageLine2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to - Check that Bluetooth is turned on..
        /// </summary>
        public static string TextLockOperationTroubleshootingMessageLine3 => ResourceManager.GetString("TextLockOperationTroubleshootingMessageLine3", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to - Wake the lock by pressing its button..
        /// </summary>
        public static string TextLockOperationTroubleshootingMessageLine4 => ResourceManager.GetString("TextLockOperationTroubleshootingMessageLine4", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to If it still does not work, turn Bluetooth off and on again and retry..
        /// </summary>
        public static string TextLockOperationTroubleshootingMessageLine5 => ResourceManager.GetString("TextLockOperationTroubleshootingMessageLine5", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Contact your administrator if the problem remains..
        /// </summary>
        public static string TextLockOperationTroubleshootingMessageLine6 => ResourceManager.GetString("TextLockOperationTroubleshootingMessageLine6", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Troubleshooting.
        /// </summary>
        public static string TextLockOperationTroubleshootingTitle => ResourceManager.GetString("TextLockOperationTroubleshootingTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Registering the battery change....
        /// </summary>
        public static string TextLocksmithBatteryChangeInProgress => ResourceManager.GetString("TextLocksmithBatteryChangeInProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Have you changed the battery in lock {0}?.
        /// </summary>
        public static string TextLocksmithBatteryChangeVerify => ResourceManager.GetString("TextLocksmithBatteryChangeVerify", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Change battery.
        /// </summary>
        public static string TextLocksmithChangeBattery => ResourceManager.GetString("TextLocksmithChangeBattery", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Locking....
        /// </summary>
        public static string TextLocksmithLocking => ResourceManager.GetString("TextLocksmithLocking", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Unlocking....
        /// </summary>
        public static string TextLocksmithUnlocking => ResourceManager.GetString("TextLocksmithUnlocking", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You have been logged in too long and have been logged out..
        /// </summary>
        public static string TextLoggedInTooLong => ResourceManager.GetString("TextLoggedInTooLong", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Log in.
        /// </summary>
        public static string TextLoginPageTitle => ResourceManager.GetString("TextLoginPageTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Manage locks.
        /// </summary>
        public static string TextManageLocks => ResourceManager.GetString("TextManageLocks", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Manage locks.
        /// </summary>
        public static string TextManageLocksPageTitle => ResourceManager.GetString("TextManageLocksPageTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Medicine cabinets.
        /// </summary>
        public static string TextMedicineCabinets => ResourceManager.GetString("TextMedicineCabinets", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to No access to the lock. Disconnecting....
        /// </summary>
        public static string TextMissingAccessDisconnecting => ResourceManager.GetString("TextMissingAccessDisconnecting", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to No access in the lock. Trying a one-time code....
        /// </summary>
        public static string TextMissingAccessUsingPassthru => ResourceManager.GetString("TextMissingAccessUsingPassthru", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Signing done..
        /// </summary>
        public static string TextMobileBandIDSigningDone => ResourceManager.GetString("TextMobileBandIDSigningDone", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Signing failed..
        /// </summary>
        public static string TextMobileBandIDSigningFailed => ResourceManager.GetString("TextMobileBandIDSigningFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Waiting for signing in Mobile BankID....
        /// </summary>
        public static string TextMobileBandIDSigningPending => ResourceManager.GetString("TextMobileBandIDSigningPending", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to More info.
        /// </summary>
        public static string TextMoreInfo => ResourceManager.GetString("TextMoreInfo", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You must change your password..
        /// </summary>
        public static string TextMustChangePassword => ResourceManager.GetString("TextMustChangePassword", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Back.
        /// </summary>
        public static string TextNavigationBack => ResourceManager.GetString("TextNavigationBack", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to A new version of the app is available.
        /// </summary>
        public static string TextNewAppVersionAvaible => ResourceManager.GetString("TextNewAppVersionAvaible", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Your current work shift has been changed. Open the app to accept or reject the change..
        /// </summary>
        public static string TextNewPlannedWorkshiftChangePendingMessage => ResourceManager.GetString("TextNewPlannedWorkshiftChangePendingMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Work shift changed.
        /// </summary>
        public static string TextNewPlannedWorkshiftChangePendingTitle => ResourceManager.GetString("TextNewPlannedWorkshiftChangePendingTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string TextNo => ResourceManager.GetString("TextNo", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to There are no more options..
        /// </summary>
        public static string TextNoExtraOptions => ResourceManager.GetString("TextNoExtraOptions", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Not now.
        /// </summary>
        public static string TextNotNow => ResourceManager.GetString("TextNotNow", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to No update is available. You have the latest version..
        /// </summary>
        public static string TextNoUpdateAvailable => ResourceManager.GetString("TextNoUpdateAvailable", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Now.
        /// </summary>
        public static string TextNow => ResourceManager.GetString("TextNow", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Open a bigger map.
        /// </summary>
        public static string TextOpenBiggerMan => ResourceManager.GetString("TextOpenBiggerMan", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The phone time differs too much from the server time. Phone time: {0}. Server time: {1}..
        /// </summary>
        public static string TextPhoneTimeDiffersToMuch => ResourceManager.GetString("TextPhoneTimeDiffersToMuch", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to DalviDex PI is ready. Go back to the partner app..
        /// </summary>
        public static string TextPiIsReadyGotoPartnerApp => ResourceManager.GetString("TextPiIsReadyGotoPartnerApp", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Operation in progress.
        /// </summary>
        public static string TextPIOngoingOperationHeader => ResourceManager.GetString("TextPIOngoingOperationHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to A lock operation is already in progress. Finish it before you start a new one..
        /// </summary>
        public static string TextPIOngoingOperationMessage => ResourceManager.GetString("TextPIOngoingOperationMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Permission needed.
        /// </summary>
        public static string TextPIOverlayPermissionHeader => ResourceManager.GetString("TextPIOverlayPermissionHeader", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to DalviDex PI needs permission to appear on top of other apps, so that it can come to the front when the partner app asks for it..
        /// </summary>
        public static string TextPIOverlayPermissionPart1 => ResourceManager.GetString("TextPIOverlayPermissionPart1", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Tap Go to settings..
        /// </summary>
        public static string TextPIOverlayPermissionPart2 => ResourceManager.GetString("TextPIOverlayPermissionPart2", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Find DalviDex PI in the list and tap it..
        /// </summary>
        public static string TextPIOverlayPermissionPart3 => ResourceManager.GetString("TextPIOverlayPermissionPart3", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Turn on Allow display over other apps..
        /// </summary>
        public static string TextPIOverlayPermissionPart4 => ResourceManager.GetString("TextPIOverlayPermissionPart4", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Go back to DalviDex PI..
        /// </summary>
        public static string TextPIOverlayPermissionPart5 => ResourceManager.GetString("TextPIOverlayPermissionPart5", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Preparing the app for login....
        /// </summary>
        public static string TextPreparingAppForLogin => ResourceManager.GetString("TextPreparingAppForLogin", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Press and hold the lock button to wake it up.
        /// </summary>
        public static string TextPushToWakeupDevice => ResourceManager.GetString("TextPushToWakeupDevice", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Question.
        /// </summary>
        public static string TextQuestion => ResourceManager.GetString("TextQuestion", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Calibrating the lock....
        /// </summary>
        public static string TextReferenceDriveProgress => ResourceManager.GetString("TextReferenceDriveProgress", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock is calibrated.
        /// </summary>
        public static string TextReferenceDriveSuccess => ResourceManager.GetString("TextReferenceDriveSuccess", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Registering the phone....
        /// </summary>
        public static string TextRegisterRegistering => ResourceManager.GetString("TextRegisterRegistering", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Retry.
        /// </summary>
        public static string TextRetry => ResourceManager.GetString("TextRetry", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Search device.
        /// </summary>
        public static string TextSearchDevicePageTitle => ResourceManager.GetString("TextSearchDevicePageTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Searching for the Bluetooth tag of the client....
        /// </summary>
        public static string TextSearchingForBluetoothTag => ResourceManager.GetString("TextSearchingForBluetoothTag", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Sending....
        /// </summary>
        public static string TextSendingClientMessage => ResourceManager.GetString("TextSendingClientMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Short films about how to use DalviDex PI.
        /// </summary>
        public static string TextShortFilmsAboutPI => ResourceManager.GetString("TextShortFilmsAboutPI", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Start search.
        /// </summary>
        public static string TextStartSearch => ResourceManager.GetString("TextStartSearch", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The video could not be loaded..
        /// </summary>
        public static string TextTheVideoCouldNotBeLoaded => ResourceManager.GetString("TextTheVideoCouldNotBeLoaded", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The Bluetooth tag of the client could not be found..
        /// </summary>
        public static string TextUnableToFindBluetoothTag => ResourceManager.GetString("TextUnableToFindBluetoothTag", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The link could not be opened..
        /// </summary>
        public static string TextUnableToOpenDeepLink => ResourceManager.GetString("TextUnableToOpenDeepLink", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to The lock may not have unlocked. Check the door..
        /// </summary>
        public static string TextUnlockFailed => ResourceManager.GetString("TextUnlockFailed", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Updating the access list in the lock....
        /// </summary>
        public static string TextUpdatingAccessListInLock => ResourceManager.GetString("TextUpdatingAccessListInLock", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Upgrading....
        /// </summary>
        public static string TextUpgrading => ResourceManager.GetString("TextUpgrading", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Open the phone settings and turn on automatic date and time..
        /// </summary>
        public static string TextVerifyDeviceAutomaticTime => ResourceManager.GetString("TextVerifyDeviceAutomaticTime", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Automatic time.
        /// </summary>
        public static string TextVerifyDeviceAutomaticTimeTitle => ResourceManager.GetString("TextVerifyDeviceAutomaticTimeTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Check that the door is locked..
        /// </summary>
        public static string TextVerifyLockSucess => ResourceManager.GetString("TextVerifyLockSucess", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Waiting for the other phone to connect....
        /// </summary>
        public static string TextWaitingForConnection => ResourceManager.GetString("TextWaitingForConnection", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to A change to your work shift is still waiting for your answer..
        /// </summary>
        public static string TextWaitingPlannedWorkshiftChangePendingMessage => ResourceManager.GetString("TextWaitingPlannedWorkshiftChangePendingMessage", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Work shift change waiting.
        /// </summary>
        public static string TextWaitingPlannedWorkshiftChangePendingTitle => ResourceManager.GetString("TextWaitingPlannedWorkshiftChangePendingTitle", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string TextYes => ResourceManager.GetString("TextYes", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Unlocking....
        /// </summary>
        public static string Unlocking => ResourceManager.GetString("Unlocking", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Updating the block list....
        /// </summary>
        public static string UpdatingBlocklist => ResourceManager.GetString("UpdatingBlocklist", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Updating lock logs....
        /// </summary>
        public static string UpdatingLogs => ResourceManager.GetString("UpdatingLogs", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to You can open the door. Updating lock logs....
        /// </summary>
        public static string UpdatingLogsOKToOpen => ResourceManager.GetString("UpdatingLogsOKToOpen", resourceCulture);

        /// <summary>
        ///   Looks up a localized string similar to Your username or password is no longer valid. Please log in again..
        /// </summary>
        public static string UsernameOrPasswordNoLongerValid => ResourceManager.GetString("UsernameOrPasswordNoLongerValid", resourceCulture);
    }
}
