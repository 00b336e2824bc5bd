using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.UpdateSpecifiedTimeRequest"/>.
    /// </summary>
    public class UpdateSpecifiedTimeResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets the updated <see cref="PerformedSpecifiedTime"/>.
        /// </summary>
        public PerformedSpecifiedTime UpdatedSpecifiedTime { get; }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance of <see cref="UpdateSpecifiedTimeResponse"/>.
        /// </summary>
        public UpdateSpecifiedTimeResponse(PerformedSpecifiedTime updatedSpecifiedTime)
        {
            // The value is stored as passed, including null, and stays fixed because the property
            // has no setter.
            this.UpdatedSpecifiedTime = updatedSpecifiedTime;
        }

        #endregion
    }
}
