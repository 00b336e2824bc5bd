/*
 * Key safe holder with a description. Its locks are fetched through the ModelManager by the key
 * safe's ObjectId and cached in a field.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class KeySafe : RenritoObjectHolder
    {
        private LockCollection locks;

        public override RenritoObjectHolderType GetRenritoObjectHolderType() => RenritoObjectHolderType.KeySafe;

        public string Description { get; set; } = string.Empty;
        
        /// <summary>
        /// Returns the cached list unless it was never loaded or doRefresh is true. A null fetch
        /// result leaves the cache unset, so the next call fetches again.
        /// </summary>
        public async Task<LockCollection> GetLocks(ModelManager modelManager, bool doRefresh = false)
        {
            if (locks == null || doRefresh)
            {
                locks = await modelManager.GetLocksByKeysafeId(ObjectId);
            }

            return locks;
        }
    }
}
