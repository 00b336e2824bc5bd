using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.GetPlannedWorkshiftsRequest"/>.
    /// </summary>
    public class GetPlannedWorkshiftsResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the worshifts found.
        /// </summary>
        public PlannedWorkshiftCollection PlannedWorkshifts { get; set; } = new PlannedWorkshiftCollection();

        #endregion
    }
}
