using System.Threading.Tasks;
using SharedCore.Request;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
	/// <summary>
	/// Reqeust to get all the locks assigned with a given key safe.
	/// </summary>
	public class GetLocksByKeySafeRequest : AbstractGetLocksRequest
	{
		/// <summary>
		/// Object Id of the key safe whose locks are to be fetched.
		/// </summary>
		public string KeySafeId { get; set; } = string.Empty;

		/// <summary>
		/// Builds a response whose lock list comes from the model lookup by key safe id, passed
		/// unchecked; no filtering by the user's groups happens here.
		/// </summary>
		protected override async Task<GetLocksResponse> ProcessRequest()
		{
			var response = new GetLocksResponse();

			response.Locks = await Core.DigitalKeyManager.Model.GetLocksByKeysafeId(KeySafeId);


			return response;
		}
	}
}
