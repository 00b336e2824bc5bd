/*
 * Location holder with placement, description and address fields. Its locks are fetched through
 * the ModelManager by the location's ObjectId and cached in a private field, so repeated calls do
 * not query again.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class Location : RenritoObjectHolder
    {
        private LockCollection locks;

        public Location()
        {
        }

        public string LockPlacement { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string Address { get; set; } = string.Empty;

        public string ZipCode { get; set; } = string.Empty;

        public string City { get; set; } = string.Empty;

        public override RenritoObjectHolderType GetRenritoObjectHolderType() => RenritoObjectHolderType.Location;

        /// <summary>
        /// Fetches again when nothing is cached or doRefresh is true. A null result is stored as
        /// well, so the next call fetches again.
        /// </summary>
        public async Task<LockCollection> GetLocks(ModelManager modelManager, bool doRefresh = false)
        {
            if (locks == null || doRefresh)
            {
                locks = await modelManager.GetLocksByLocationId(ObjectId);
            }

            return locks;
        }
    }
}
