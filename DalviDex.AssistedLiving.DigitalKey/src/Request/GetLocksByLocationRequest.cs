using System.Threading.Tasks;
using SharedCore.Request;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
	/// <summary>
	/// Request to get all the Renrito locks at a given location.
	/// </summary>
	public class GetLocksByLocationRequest : AbstractGetLocksRequest
	{
		/// <summary>
		/// Object Id of the location whose locks are to be fetched.
		/// </summary>
		public string LocationId { get; set; } = string.Empty;

		/// <summary>
		/// Builds a response whose lock list comes from the model lookup by location id, passed
		/// through unchecked; no group filtering is applied here.
		/// </summary>
		protected override async Task<GetLocksResponse> ProcessRequest()
		{
			var response = new GetLocksResponse();

			response.Locks = await Core.DigitalKeyManager.Model.GetLocksByLocationId(LocationId);


			return response;
		}
	}
}
