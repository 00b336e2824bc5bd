using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.GetActivityCommentsRequest"/>.
    /// </summary>
    public class GetActivityCommentsResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the comments found.
        /// </summary>
        public ActivityNoteCollection Comments { get; set; } = new ActivityNoteCollection();

        #endregion
    }
}
