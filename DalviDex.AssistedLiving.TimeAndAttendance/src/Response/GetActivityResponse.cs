using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.GetActivitiesRequest"/>.
    /// </summary>
    public class GetActivityResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the activities found.
        /// </summary>
        public PerformedClientActivityCollection Activities { get; set; } = new PerformedClientActivityCollection();
        #endregion
    }
}
