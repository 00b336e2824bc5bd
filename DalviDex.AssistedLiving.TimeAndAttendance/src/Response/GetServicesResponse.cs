using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.GetServicesRequest"/>.
    /// </summary>
    public class GetServicesResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets the services found.
        /// </summary>
        public ServiceCollection Services { get; internal set; } = new ServiceCollection();

        #endregion
    }
}
