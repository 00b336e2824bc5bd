using System;
using System.Runtime.Serialization;

namespace SharedCore.Exceptions
{
    /// <summary>
    /// This exception is used for ExceptionLogging of unexpected situations caused by user.
    /// This exception SHOULD NOT BE THROWN, it should only be used for logging!
    /// </summary>
    [Serializable]
    public class UserGeneratedException : Exception
    {
        /// <summary>
        /// The message is always fixed.
        /// </summary>
        public UserGeneratedException() : base("User Generated Exception")
        {

        }

        protected UserGeneratedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
