using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Request to get one location by its object id; the response holds no location when the id
    /// is unknown.
    /// </summary>
    public class GetLocationsByObjectIdRequest : AbstractLoggedInRequest<GetLocationsResponse, IDigitalKeySupportedCore>
    {
        public string LocationId { get; set; } = string.Empty;

        protected override async Task<GetLocationsResponse> ProcessRequest()
        {
            var response = new GetLocationsResponse();

            var location = await Core.DigitalKeyManager.Model.GetLocationByObjectId(LocationId);
            if (location != null)
            {
                response.Locations.Add(location);
            }

            return response;
        }
    }
}
