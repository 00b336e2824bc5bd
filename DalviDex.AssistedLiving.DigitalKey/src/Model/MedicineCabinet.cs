/*
 * A medicine cabinet holder with a description and a per-instance cache of its locks, filled from
 * ModelManager on first request or when a refresh is asked for.
 */
using System.Threading.Tasks;
using SharedCore.Model;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class MedicineCabinet : RenritoObjectHolder
    {
        private LockCollection locks;

        public override RenritoObjectHolderType GetRenritoObjectHolderType()
        {
            return RenritoObjectHolderType.MedicineCabinet;
        }

        public string Description { get; set; } = string.Empty;

        public async Task<LockCollection> GetLocks(ModelManager modelManager, bool doRefresh = false)
        {
            // A later call with a different modelManager still returns the cached collection
            // unless doRefresh is true.
            if (locks == null || doRefresh)
            {
                locks = await modelManager.GetLocksByMedicineCabinetId(ObjectId);
            }
            
            return locks;
        }
    }
}
