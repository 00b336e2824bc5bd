using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.GetPlannedActivitiesRequest"/>.
    /// </summary>
    public class GetPlannedActivityResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the planned activities found.
        /// </summary>
        public PlannedClientActivityCollection PlannedActivities { get; set; } = new PlannedClientActivityCollection();

        #endregion
    }
}
