using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Respresents the response of <see cref="Request.StartWorkshiftRequest"/>.
    /// </summary>
    public class StartWorkshiftResponse : SharedCore.Response.AbstractResponse
    {
        /// <summary>
        /// Gets the new workshift state.
        /// </summary>
        public WorkshiftState NewWorkshiftState { get; set; }
    }
}
