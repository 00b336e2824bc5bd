using System;
using System.Collections.Generic;
using SharedCore.Exceptions;
using SharedResources.Resources;
using Xamarin.Forms;

namespace DalviDex.AssistedLiving.Exceptions
{
    /// <summary>
    /// The numeric values are cast to and from the base error code, so existing numbers must stay
    /// fixed even where they are not in order.
    /// </summary>
    public enum AssistedLivingErrorCode
    {
        NoValidLicensekey = 4,
        OperationNotAllowedWhenInLoggedInState = 5,
        PhoneNotInOrganisation = 25,
        ResourceHasNoOrganization = 27,
        LoginOnlineIsRequiredForSiths = 29,
        LoginOnlineIsRequiredForYubiKey = 30,
        LoginOnlineIsRequiredForSaml = 42,
        AuthenticationCancelledAndroidOpen = 43,
        AuthenticationCancelledMobileOpen = 44,
        MissingExternalAppVardId = 32,
        MissingExternalAppNetId = 40,
        FailedToReadYubiKey = 31,
        MustChangePassword = 36,
        NewPasswordMissmatch = 37,
        WrongPassword = 38,
        GenerateReportFailed = 39,
        MissingExternalAppDocumentation = 41,
        MissingLocalBluetoothAddress = 70,
        MissingClient = 125,
        CannotStartActivityWithMissingClient = 126,
        NoClientFound = 127,
        ValidationFailureException = 152,
        InvalidServerResponse = 153,
        InvalidCommand = 154,
        RESOURCE_SIGN_METHOD_NOT_MATCHING = 160,
        SIGN_SESSION_INVALID = 161,
        MissingClientMessage = 170,
        ScreenLockImminent = 245,
        UnlockTheUserInterfaceFirst = 246,
        Unknown = 255
    };

    /// <summary>
    /// An exception caused by a problem related to the Assisted Living project.
    /// </summary>
    public class AssistedLivingException : AbstractEnumErrorCodeException<AssistedLivingErrorCode>
    {
        /// <summary>
        /// Maps the error codes of the application to the corresponding string resource. Resources must be located in each platform specific project and have the same name. 
        /// </summary>
        private readonly Dictionary<AssistedLivingErrorCode, string> AssistedLivingExceptionErrorCodeMappings = new Dictionary<AssistedLivingErrorCode, string> ()
		{
			{ AssistedLivingErrorCode.PhoneNotInOrganisation, SharedResource.ExceptionPhoneNotInOrganisation },
            { AssistedLivingErrorCode.MissingLocalBluetoothAddress, SharedResource.ExceptionMissingLocalBluetoothAddress },
            { AssistedLivingErrorCode.ResourceHasNoOrganization, SharedResource.ExceptionResourceHasNoOrganization },
            { AssistedLivingErrorCode.ScreenLockImminent, SharedResource.TextAppScreenLockTimerExpired },
			{ AssistedLivingErrorCode.MissingClient, SharedResource.ExceptionNoSelectedClient },
            { AssistedLivingErrorCode.WrongPassword, SharedResource.ExceptionWrongPassword },
			{ AssistedLivingErrorCode.NewPasswordMissmatch, SharedResource.ExceptionPasswordMissmatch },
			{ AssistedLivingErrorCode.MustChangePassword, SharedResource.TextMustChangePassword },
			{ AssistedLivingErrorCode.MissingExternalAppDocumentation, string.Format (SharedResource.TextExternalAppMissing, "Dokumentations") },
			{ AssistedLivingErrorCode.LoginOnlineIsRequiredForSiths, SharedResource.ExceptionLoginOnlineIsRequiredForSiths },
			{ AssistedLivingErrorCode.LoginOnlineIsRequiredForYubiKey, SharedResource.ExceptionLoginOnlineIsRequiredForYubiKey },
			{ AssistedLivingErrorCode.FailedToReadYubiKey, SharedResource.ExceptionFailedToReadYubiKey },
			{ AssistedLivingErrorCode.LoginOnlineIsRequiredForSaml, SharedResource.ExceptionLoginOnlineIsRequiredForSaml },
            { AssistedLivingErrorCode.MissingExternalAppVardId, string.Format (SharedResource.TextExternalAppMissing, "VårdID") },
			{ AssistedLivingErrorCode.MissingExternalAppNetId, string.Format (SharedResource.TextExternalAppMissing, "NetID") }
		};

        /// <summary>
        /// A plain message always gets the Unknown code and minor code 0.
        /// </summary>
        public AssistedLivingException(string message) : this(AssistedLivingErrorCode.Unknown, 0, message, null) { }

        /// <summary>
        /// Without a message, the enum name becomes the message, for example "WrongPassword".
        /// </summary>
        public AssistedLivingException(AssistedLivingErrorCode errorCode) : this(errorCode, 0, errorCode.ToString(), null) { }
        public AssistedLivingException(AssistedLivingErrorCode errorCode, int minorErrorCode) : this(errorCode, minorErrorCode, errorCode.ToString(), null) { }

        public AssistedLivingException(AssistedLivingErrorCode errorCode, string message) : this(errorCode, 0, message, null) { }
        public AssistedLivingException(AssistedLivingErrorCode errorCode, string message, Exception innerException) : this(errorCode, 0, message, innerException) { }

        public AssistedLivingException(AssistedLivingErrorCode errorCode, int minorErrorCode, string message) : this(errorCode, minorErrorCode, message, null) { }
        public AssistedLivingException(AssistedLivingErrorCode errorCode, int minorErrorCode, Exception innerException) : this(errorCode, minorErrorCode, errorCode.ToString(), innerException) { }

        public AssistedLivingException(AssistedLivingErrorCode errorCode, Exception innerException) : this(errorCode, 0, errorCode.ToString(), innerException) { }

        /// <summary>
        /// Every other constructor funnels here, passing the enum as its integer value to the base
        /// class.
        /// </summary>
        public AssistedLivingException(AssistedLivingErrorCode errorCode, int minorErrorCode, string message, Exception innerException) : base((int)errorCode, minorErrorCode, message, innerException) { }

        /// <summary>
        /// A code outside the enum casts without error, so the result can be a value with no named
        /// member.
        /// </summary>
        public override AssistedLivingErrorCode GetEnumErrorCode()
        {
            return (AssistedLivingErrorCode)ErrorCode;
        }

        /// <summary>
        /// Takes the current exception and uses the mapping dictionary to determine 
        /// which error message to show to the user instead of showing the default or developer
        /// crafted error message.
        /// </summary>
        /// <returns>The error message.</returns>
        public override string ResolveErrorMessage()
        {
            //First check if the current exception error code is in the dictionary.
            //If it is, show the user the configured error message.
            if (AssistedLivingExceptionErrorCodeMappings.ContainsKey(GetEnumErrorCode()))
                return AssistedLivingExceptionErrorCodeMappings[GetEnumErrorCode()];
            else
            {
                //If the error was not in the dictionary show the user a relevant
                //developer crafted error message on unhandled error codes. 
                //Worth mentioning is that some exceptions should never have an error 
                //code that is not mapped. That error will probably always be an actual bug.
                switch (GetEnumErrorCode())
                {
                    // Unmapped codes get the major and minor codes appended, so
                    // GenerateReportFailed with minor 3 shows "(39.3)".
                    case AssistedLivingErrorCode.GenerateReportFailed:
                        return $"{SharedResource.ExceptionGenerateReportFailed} ({ErrorCode}.{MinorErrorCode})";
                    default:
                        return $"{Message} ({ErrorCode}.{MinorErrorCode})";
                }
            }
        }
    }
}
