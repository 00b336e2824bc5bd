using System;
using System.Runtime.Serialization;

namespace SharedCore.Exceptions
{
    /// <summary>
    /// Base of the exceptions of every part: a numeric error code and a minor code (for example
    /// the failing command), and a text for the user.
    /// </summary>
    [Serializable]
    public abstract class AbstractException : Exception
    {
        private const string ERROR_CODE = "ErrorCode";
        private const string MINOR_ERROR_CODE = "MinorErrorCode";

        protected AbstractException(int errorCode, int minorErrorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
            MinorErrorCode = minorErrorCode;
        }

        protected AbstractException(int errorCode, int minorErrorCode, string message, Exception innerException) : base(message, innerException)
        {
            ErrorCode = errorCode;
            MinorErrorCode = minorErrorCode;
        }

        protected AbstractException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ErrorCode = info.GetInt32(ERROR_CODE);
            MinorErrorCode = info.GetInt32(MINOR_ERROR_CODE);
        }

        public int ErrorCode { get; }

        public int MinorErrorCode { get; }

        /// <summary>
        /// The text shown to the user. Parts map their codes to localised texts; here it is the
        /// message with "(code.minor)".
        /// </summary>
        public virtual string ResolveErrorMessage()
        {
            return $"{Message} ({ErrorCode}.{MinorErrorCode})";
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(ERROR_CODE, ErrorCode);
            info.AddValue(MINOR_ERROR_CODE, MinorErrorCode);
        }
    }
}
