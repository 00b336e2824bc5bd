using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Request to get one lock by its object id; the response holds no lock when the id is
    /// unknown.
    /// </summary>
    public class GetLockByObjectIdRequest : AbstractGetLocksRequest
    {
        public string LockId { get; set; } = string.Empty;

        protected override async Task<GetLocksResponse> ProcessRequest()
        {
            var response = new GetLocksResponse();

            var lockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);
            if (lockObject != null)
            {
                response.Locks.Add(lockObject);
            }

            return response;
        }
    }
}
