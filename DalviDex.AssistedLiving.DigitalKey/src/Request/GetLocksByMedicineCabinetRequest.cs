using System.Threading.Tasks;
using SharedCore.Request;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
	/// <summary>
	/// Request to get all the locks assigned to a given medicine cabinet.
	/// </summary>
	public class GetLocksByMedicineCabinetRequest : AbstractGetLocksRequest
	{
		/// <summary>
		/// Object Id of the medicine cabinet whose locks are to be fetched.
		/// </summary>
		public string MedicineCabinetId { get; set; } = string.Empty;

		/// <summary>
		/// Builds a response whose lock list comes from the model lookup by medicine cabinet id;
		/// the id is not validated, so an empty string reaches the model unchanged.
		/// </summary>
		protected override async System.Threading.Tasks.Task<GetLocksResponse> ProcessRequest()
		{
			var response = new GetLocksResponse();

			response.Locks = await Core.DigitalKeyManager.Model.GetLocksByMedicineCabinetId(MedicineCabinetId);


			return response;
		}
	}
}
