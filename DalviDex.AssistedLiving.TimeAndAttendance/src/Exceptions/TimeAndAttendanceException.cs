using System;
using System.Diagnostics;
using SharedCore.Exceptions;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Exceptions
{
    /// <summary>
    /// Enum containing all time and attendance specific errorcodes.
    /// </summary>
    public enum TimeAndAttendanceErrorCode
    {
        MissingClientActivity = 200,
        MissingPlannedClientActivity = 201,
        MissingResourceActivity = 202,
        MissingPlannedResourceActivity = 203,
        MissingResourceTask = 204,
        /// <summary>
        /// No workshift is active, so an activity can't be started, ended or edited.
        /// </summary>
        MissingWorkshift = 205
    }

    /// <summary>
    /// Exception for time and attendance.
    /// </summary>
    [DebuggerDisplay("Message = {Message}, Errorcode = {ErrorCode}.{MinorErrorCode}")]
    public class TimeAndAttendanceException : AbstractEnumErrorCodeException<TimeAndAttendanceErrorCode>
    {
        public TimeAndAttendanceException(TimeAndAttendanceErrorCode errorCode) : this(errorCode, 0, errorCode.ToString(), null) { }

        public TimeAndAttendanceException(TimeAndAttendanceErrorCode errorCode, int minorErrorCode, string message, Exception innerException) : base((int)errorCode, minorErrorCode, message, innerException) { }

        public override TimeAndAttendanceErrorCode GetEnumErrorCode()
        {
            return (TimeAndAttendanceErrorCode)ErrorCode;
        }
    }
}
