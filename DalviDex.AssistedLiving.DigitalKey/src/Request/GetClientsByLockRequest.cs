/*
 * Specialises the generic object-based client request for locks, using LockId as the object id.
 */
using Xamarin.Forms.Internals;
using System.Threading.Tasks;

using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class GetClientsByLockRequest : GetClientsByRenritoObjectRequest
    {
        public string LockId { get; set; } = string.Empty;

        public GetClientsByLockRequest() : base()
        {
            Type = RenritoObjectType.Lock;
        }

        protected override Task<GetClientsResponse> ProcessRequest()
        {
            // LockId is copied at processing time rather than in the constructor, so a value set
            // after construction is the one passed on.
            RenritoObjectId = LockId;

            return base.ProcessRequest();
        }

    }
}
