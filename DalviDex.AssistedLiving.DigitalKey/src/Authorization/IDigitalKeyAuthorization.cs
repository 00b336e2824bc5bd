/*
 * Adds the granted Digital Key permission flags and the organisation id to the common
 * assisted-living authorization contract.
 */
using DalviDex.AssistedLiving.Authorization;
using SharedCore.Authorization;

namespace DalviDex.AssistedLiving.DigitalKey.Authorization
{
    public interface IDigitalKeyAuthorization : ICommonAssistedLivingAuthorization
    {
        GrantedDigitalKeyPermission Permissions { get; }
        string CurrentOrganizationId { get; }
    }
}
