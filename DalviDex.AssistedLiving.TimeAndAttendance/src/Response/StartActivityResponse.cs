using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.StartActivityStateChangeRequest"/>.
    /// </summary>
    public class StartActivityResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets the new state of the ActivityState.
        /// </summary>
        public ActivityState NewActivityState { get; internal set; }

        /// <summary>
        /// Gets the response of <see cref="DigitalKey.Request.LockControlRequest"/> send to block doors if needed.
        /// </summary>
        /// <remarks>
        /// Can be null if no connection to req was needed.
        /// </remarks>
        public LockControlResponse LockControlResponse { get; internal set; }

        #endregion
    }
}
