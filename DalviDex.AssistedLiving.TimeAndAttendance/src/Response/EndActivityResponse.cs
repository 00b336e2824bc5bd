using DalviDex.AssistedLiving.DigitalKey.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.EndActivityRequest"/>.
    /// </summary>
    public class EndActivityResponse : SharedCore.Response.AbstractResponse
    {
        /// <summary>
        /// Gets the response of <see cref="DigitalKey.Request.LockControlRequest"/> send to block doors if needed.
        /// </summary>
        /// <remarks>
        /// Can be null if no connection to req was needed.
        /// </remarks>
        public LockControlResponse LockControlResponse { get; internal set; }
    }
}
