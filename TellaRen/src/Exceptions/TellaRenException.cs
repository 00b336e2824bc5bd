/*
 * Exception type that carries a TellaRenErrorCode plus a minor code and turns them into a
 * user-facing message. Every constructor chains into the four-argument one, which hands the code
 * to the shared base as an int. Parts a constructor does not take default to minor code 0, the
 * code's enum name as message, and no inner exception. ResolveErrorMessage prefers a localized
 * resource text for the few mapped codes and otherwise builds a message that includes both codes.
 */
using System;
using System.Collections.Generic;
using SharedCore.Exceptions;
using SharedResources.Resources;

namespace TellaRen.Exceptions
{
    /// <summary>
    /// Core error carrying an TellaRenErrorCode; message-only construction uses Unknown with minor
    /// code 0.
    /// </summary>
    public class TellaRenException : AbstractEnumErrorCodeException<TellaRenErrorCode>
    {
        public TellaRenException(string message) : this(TellaRenErrorCode.Unknown, 0, message, null)
        {
            // empty
        }

        public TellaRenException(TellaRenErrorCode errorCode) : this(errorCode, 0, errorCode.ToString(), null)
        {
            // empty
        }

        public TellaRenException(TellaRenErrorCode errorCode, int minorErrorCode) : this(errorCode, minorErrorCode, errorCode.ToString(), null)
        {
            // empty
        }

        public TellaRenException(TellaRenErrorCode errorCode, string message) : this(errorCode, 0, message, null)
        {
            // empty
        }

        public TellaRenException(TellaRenErrorCode errorCode, string message, Exception innerException) : this(errorCode, 0, message, innerException)
        {
            // empty
        }

        public TellaRenException(TellaRenErrorCode errorCode, int minorErrorCode, string message) : this(errorCode, minorErrorCode, message, null)
        {
            // empty
        }

        public TellaRenException(TellaRenErrorCode errorCode, int minorErrorCode, Exception innerException) : this(errorCode, minorErrorCode, errorCode.ToString(), innerException)
        {
            // empty
        }

        public TellaRenException(TellaRenErrorCode errorCode, Exception innerException) : this(errorCode, 0, errorCode.ToString(), innerException)
        {
            // empty
        }


        /// <summary>
        /// Built anew for each exception instance, so the resource texts are read when the
        /// exception is constructed. Codes not listed here fall back to the generic format in
        /// ResolveErrorMessage.
        /// </summary>
        readonly Dictionary<TellaRenErrorCode, string> TellaRenExceptionErrorCodeMappings = new Dictionary<TellaRenErrorCode, string>
        {
            { TellaRenErrorCode.LoginFailed, SharedResource.ExceptionLoginFailed },
            { TellaRenErrorCode.FunctionNotSupported, SharedResource.ExceptionFunctionNotSupported },
            { TellaRenErrorCode.LinkIsBroken, SharedResource.ExceptionLinkBroken },
            { TellaRenErrorCode.LocationNotFound, SharedResource.TextLocationNotFound },
            { TellaRenErrorCode.GeoCodingLocationFailed, SharedResource.TextGeoCodingLocationFailed },
        };


        public TellaRenException(TellaRenErrorCode errorCode, int minorErrorCode, string message, Exception innerException) : base((int)errorCode, minorErrorCode, message, innerException)
        {
            // empty
        }

        /// <summary>
        /// Casts the stored int back; a value with no enum member still casts without error and
        /// simply misses the lookup table.
        /// </summary>
        public override TellaRenErrorCode GetEnumErrorCode()
        {
            return (TellaRenErrorCode) ErrorCode;
        }

        /// <summary>
        /// A mapped code such as LoginFailed returns only the resource text and drops the original
        /// message. An unmapped code such as Cancelled with minor code 3 yields its message
        /// followed by both codes, e.g. "Cancelled (249.3)" when ErrorCode and MinorErrorCode hold
        /// the values passed in.
        /// </summary>
        public override string ResolveErrorMessage()
        {
            // Replace or modify with more specific messages:
            if (TellaRenExceptionErrorCodeMappings.ContainsKey(GetEnumErrorCode()))
            {
                return TellaRenExceptionErrorCodeMappings[GetEnumErrorCode()];
            }
            else {
                // Fallback => Returns a default message for any non-catched RenritoPhone core error!
                return $"{Message} ({ErrorCode}.{MinorErrorCode})";
            }
        }
    }
}
