using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.GetWorkshiftsRequest"/>.
    /// </summary>
    public class GetWorkshiftsResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the worshifts found.
        /// </summary>
        public WorkshiftCollection Workshifts { get; set; } = new WorkshiftCollection();

        #endregion
    }
}
