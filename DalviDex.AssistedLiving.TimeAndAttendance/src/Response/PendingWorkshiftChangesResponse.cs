using System;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.PendingWorkshiftChangesRequest"/>.
    /// </summary>
    public class PendingWorkshiftChangesResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets or sets if the update was successful 
        /// </summary>
        public Boolean WorkshiftsUpdated { get; set; } = false;
        /// <summary>
        /// Gets or sets if not all pending workshifts where send
        /// </summary>
        public Boolean WorkshiftsMissing { get; set; } = false;
        /// <summary>
        /// Gets or sets if the update failed
        /// </summary>
        public Boolean WorkshiftsFailed { get; set; } = false;

        #endregion
    }
}
