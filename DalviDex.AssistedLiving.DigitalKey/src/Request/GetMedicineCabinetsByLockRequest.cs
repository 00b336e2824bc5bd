using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Request to get the medicine cabinets mapped to a given lock.
    /// </summary>
    public class GetMedicineCabinetsByLockRequest : AbstractGetMedicineCabinetsByRenritoObjectRequest
    {
        /// <summary>
        /// Object id of the lock.
        /// </summary>
        public string LockId { get; set; } = string.Empty;

        /// <summary>
        /// The object type is fixed here so the base lookup always treats the id as a lock.
        /// </summary>
        public GetMedicineCabinetsByLockRequest()
        {
            ObjectType = RenritoObjectType.Lock;
        }

        protected override Task<GetMedicineCabinetsResponse> ProcessRequest()
        {
            // The lock id is copied into the base id just before the lookup, so a LockId changed
            // after construction is still honoured.
            RenritoObjectId = LockId;
            return base.ProcessRequest();
        }
    }
}
