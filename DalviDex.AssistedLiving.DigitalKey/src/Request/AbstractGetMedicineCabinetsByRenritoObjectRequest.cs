/*
 * Filters the holders of a renrito object down to the medicine cabinets the current user may see.
 * Subclasses set RenritoObjectId and ObjectType and then call this ProcessRequest. It loads the
 * user's groups, fetches the cabinets mapped to that object, and keeps each cabinet that is mapped
 * to one of those groups, or every cabinet when locksmith is enabled.
 */
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Request to get the medicine cabinets mapped to a given renrito object.
    /// </summary>
    public abstract class AbstractGetMedicineCabinetsByRenritoObjectRequest : AbstractGetMedicineCabinetsRequest
    {
        /// <summary>
        /// Object id of the renrito object.
        /// </summary>
        internal string RenritoObjectId { get; set; } = string.Empty;

        /// <summary>
        /// Type of the renrito object.
        /// </summary>
        internal RenritoObjectType ObjectType { get; set; }

        protected override async Task<GetMedicineCabinetsResponse> ProcessRequest()
        {
            var medicineCabinets = new MedicineCabinetCollection();
            
            var groups = await Core.AssistedLivingManager.Model.GetGroupsForResource(
	            Core.AssistedLivingManager.Authorization.CurrentUserId);
            // The mapping check takes group object ids, so only those ids are kept.
            var authorizedGroupIds = groups.Select(x => x.ObjectId).ToList();
            var matchingCabinets = await Core.DigitalKeyManager.Model.GetRenritoObjectHoldersForRenritoObject<MedicineCabinet, MedicineCabinetCollection>(RenritoObjectId, ObjectType);
            foreach (var cabinet in matchingCabinets)
            {
	            // The mapping query is awaited once per cabinet in sequence and runs before the
	            // locksmith flag is tested, so it still runs for locksmiths.
	            if (await Core.DigitalKeyManager.Model.HasGroupMedicineCabinetMapping(authorizedGroupIds, cabinet.ObjectId)
		            || Core.DigitalKeyManager.Authorization.Permissions.IsLocksmithEnabled) // Give locksmiths unrestricted access
	            {
		            medicineCabinets.Add(cabinet);
	            }
            }

            // If no cabinet passes, the response holds an empty collection, not null.
            return new GetMedicineCabinetsResponse
            {
	            MedicineCabinets = medicineCabinets
            };
        }
    }
}
