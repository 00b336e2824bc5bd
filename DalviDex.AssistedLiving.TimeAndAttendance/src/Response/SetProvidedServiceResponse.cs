using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.SetProvidedServiceRequest"/>.
    /// </summary>
    public class SetProvidedServiceResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets the created <see cref="ProvidedService"/>.
        /// </summary>
        public ProvidedService CreatedProvidedService { get; }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance of <see cref="SetProvidedServiceResponse"/>.
        /// </summary>
        public SetProvidedServiceResponse(ProvidedService createdProvidedService)
        {
            // The value is stored as passed, including null; the property is get-only, so it is
            // fixed after construction.
            this.CreatedProvidedService = createdProvidedService;
        }

        #endregion
    }
}
