using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.GetActivityNoteTypesRequest"/>.
    /// </summary>
    public class GetActivityNoteTypesResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the comment types found.
        /// </summary>
        public ActivityNoteTypeCollection CommentTypes { get; set; } = new ActivityNoteTypeCollection();

        #endregion
    }
}
