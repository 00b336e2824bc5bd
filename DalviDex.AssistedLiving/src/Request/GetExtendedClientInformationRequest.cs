using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.Request
{
    /// <summary>
    /// Get additional data for a client: <see cref="ClientAddress"/>, <see cref="ClientPhonenumber"/> and <see cref="ClientComment"/>.
    /// </summary>
    public class GetExtendedClientInformationRequest : AbstractLoggedInRequest<GetExtendedClientInformationResponse>
    {
        /// <summary>
        /// The renrito client ID to get additional details for.
        /// </summary>
        public string RenritoClientId { get; set; } = string.Empty;

        /// <summary>
        /// Gets additional data for a client.
        /// </summary>
        protected override async Task<GetExtendedClientInformationResponse> ProcessRequest()
        {
            // With the default empty client ID, the lookups still run and receive an empty string.
            GetExtendedClientInformationResponse response = new GetExtendedClientInformationResponse();

            // The three lookups run one after another, each awaited before the next starts; an
            // exception in any of them ends the request without a response.
            response.ClientAddresses = await Core.AssistedLivingManager.Model.GetClientAddressesForClient(RenritoClientId);
            response.ClientComments = await Core.AssistedLivingManager.Model.GetClientCommentsForClient(RenritoClientId);
            response.ClientPhonenumbers = await Core.AssistedLivingManager.Model.GetClientPhoneNumbersForClient(RenritoClientId);

            return response;
        }
    }
}
