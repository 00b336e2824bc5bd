using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.SetSpecifiedTimeRequest"/>.
    /// </summary>
    public class SetSpecifiedTimeResponse : SharedCore.Response.AbstractResponse
    {

        #region Public properties

        /// <summary>
        /// Gets the created <see cref="PerformedSpecifiedTime"/>.
        /// </summary>
        public PerformedSpecifiedTime CreatedSpecifiedTime { get; }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance of <see cref="SetSpecifiedTimeResponse"/>.
        /// </summary>
        public SetSpecifiedTimeResponse(PerformedSpecifiedTime createdSpecifiedTime)
        {
            // The value is stored as passed, including null, and cannot be reassigned afterwards
            // because the property has only a getter.
            this.CreatedSpecifiedTime = createdSpecifiedTime;
        }

        #endregion
    }
}
