using System.Threading.Tasks;
using SharedCore.Request;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Request to get all Renrito locks assigned to a given client.
    /// </summary>
    public class GetLocksByClientRequest : AbstractGetLocksRequest
    {
        /// <summary>
        /// Object Id of the client whose locks are to be fetched.
        /// </summary>
        public string ClientId { get; set; } = string.Empty;

        /// <summary>
        /// Builds a response whose lock list comes straight from the model lookup by client id; the
        /// id is passed through unchecked, so an empty id goes to the model as is.
        /// </summary>
        protected override async Task<GetLocksResponse> ProcessRequest()
        {
            var response = new GetLocksResponse();

            response.Locks = await Core.DigitalKeyManager.Model.GetLocksByClientId(ClientId);

            return response;
        }
    }
}
