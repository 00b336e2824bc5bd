/*
 * Looks up the key safes linked to one lock through the digital-key model and places that result
 * directly in a new response. The lock id is passed on without any check.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Request to get the key safes a given lock belongs to.
    /// </summary>
    public class GetKeySafesByLockRequest : AbstractLoggedInRequest<GetKeySafesResponse, IDigitalKeySupportedCore>
    {
        public string LockId { get; set; } = string.Empty;

        protected override async Task<GetKeySafesResponse> ProcessRequest()
        {
            var response = new GetKeySafesResponse();

            response.KeySafes = await Core.DigitalKeyManager.Model.GetKeySafesForLock(LockId);

            return response;
        }
    }
}
