/*
 * Looks up the locations linked to one lock through the digital-key model and assigns that result
 * directly to the response's Locations. An empty or unknown lock id is passed on unchanged.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Request to get the locations a given lock belongs to.
    /// </summary>
    public class GetLocationsByLockRequest : AbstractLoggedInRequest<GetLocationsResponse, IDigitalKeySupportedCore>
    {
        public string LockId { get; set; } = string.Empty;

        protected override async Task<GetLocationsResponse> ProcessRequest()
        {
            var response = new GetLocationsResponse();

            response.Locations = await Core.DigitalKeyManager.Model.GetLocationByLockId(LockId);

            return response;
        }
    }
}
