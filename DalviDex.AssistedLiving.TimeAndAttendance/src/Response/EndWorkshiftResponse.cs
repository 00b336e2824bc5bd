using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.EndWorkshiftRequest"/>.
    /// </summary>
    public class EndWorkshiftResponse : SharedCore.Response.AbstractResponse
    {
        /// <summary>
        /// Gets the new state of the workshift.
        /// </summary>
        public WorkshiftState NewWorkshiftState { get; internal set; }

        /// <summary>
        /// Gets the message returned by the server.
        /// </summary>
        public string Message { get; internal set; } = string.Empty;
    }

}
