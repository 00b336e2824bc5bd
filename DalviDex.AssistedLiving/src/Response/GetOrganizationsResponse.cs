/*
 * Returns an organization collection, which starts empty instead of null until it is assigned.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.Response
{
    public class GetOrganizationsResponse : AbstractResponse
    {
        public OrganizationCollection Organizations { get; set; } = new OrganizationCollection();
    }
}
