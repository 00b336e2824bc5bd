using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Response
{
    /// <summary>
    /// Represents the response of <see cref="Request.UpdateProvidedServiceRequest"/>.
    /// </summary>
    public class UpdateProvidedServiceResponse : SharedCore.Response.AbstractResponse
    {
        #region Public properties

        /// <summary>
        /// Gets the updated <see cref="ProvidedService"/>.
        /// </summary>
        public ProvidedService UpdatedProvidedService { get; }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance of <see cref="UpdateProvidedServiceResponse"/>.
        /// </summary>
        public UpdateProvidedServiceResponse(ProvidedService updatedProvidedService)
        {
            // The value is stored as passed, including null; the property is read-only after
            // construction.
            this.UpdatedProvidedService = updatedProvidedService;
        }

        #endregion
    }
}
